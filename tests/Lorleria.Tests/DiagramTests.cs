// Diagram after the quiz: DiagramObject, the sentence boxes, the match type and the settings popup of
// BookQuizDiagramScript, driven through the Player and the server replacement.
using System.Collections.Generic;
using System.Linq;
using Diagram;
using Lorleria.Server;
using UnityEngine;

namespace Lorleria.Tests
{
    /// <summary>
    /// Each test logs in as kid2 on a fresh fixture server, opens a diagram after the quiz, and
    /// checks two things: the printed screen, and the state the server keeps for kid2.
    /// </summary>
    public class DiagramTests : AppFixture
    {
        /// <summary>
        /// This is the server's own user object, not a copy fetched by the app. Tests can preset
        /// its state before logging in and read what the app reported afterwards.
        /// </summary>
        User Kid2 => Server.Users.Find(u => u.id == "kid2");
        /// <summary>
        /// It is looked up again on every access from the BookQuizDiagram view, so it always points
        /// at the live script.
        /// </summary>
        BookQuizDiagramScript Screen8 => AppManager.Instance.GetUIView(eScreenType.BookQuizDiagram).GetComponentInChildren<BookQuizDiagramScript>();
        DiagramObject Diagram => Screen8.targetDiagram;
        /// <summary>
        /// These are the answers of the latest run for the book whose quiz flag is off, which is
        /// the diagram run. Last throws while no such run exists.
        /// </summary>
        List<StudyAnswer> Answers(int book) => Kid2.State.runs.Last(r => !r.quiz && r.book == book).answers;

        // kid2 whose quiz of BOOK is finished (status "3", as the server keeps it) opens the book's detail and taps BUTTON;
        // the book (and diagram) zip is downloaded through the download popup.
        void OpenDiagram(int book, string button)
        {
            // A finished quiz (status "3") makes the detail popup offer Continue. Tests that tap
            // another button leave the server's status as it is.
            if (button == "objBtnContinue") Kid2.State.Book(book).status = "3";
            LoginAs("kid2", "pass5678");
            OpenBookDetail(book);
            Assert.Equal("", Do("tap bookDetail/" + button));
            Assert.Equal("", Do("tap DownloadScript/objBtnDownloadStart"));
            // The wait covers both diagram kinds. A fill-in diagram must be loaded and unlocked,
            // while a match diagram only needs to show item number 1. The download popup must also
            // be closed, and the wait allows up to 20 s.
            Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.BookQuizDiagram && !AppManager.Instance.objPopupDownloading.activeSelf
                && (Diagram.bIsCompleteLoading && !Diagram.bIsLockInput || Screen8.targetDiagramMatch.textNum.text == "1"), 20f), Screen());
        }

        /// <summary>
        /// This is a plain substring test on the whole screen dump, so a text shared by several
        /// paths matches any one of them.
        /// </summary>
        bool Shows(string text) => Screen().Contains(text);

        // The paths (as `screen` prints them) of the lines that contain TEXT and end in TAIL, without TAIL.
        List<string> Paths(string text, string tail = "") => Screen().Split('\n').Select(l => l.Trim()).Where(l => l.Contains(text))
            .Select(l => l.Split("  ")[0]).Where(p => p.EndsWith(tail)).Select(p => p.Substring(0, p.Length - tail.Length)).ToList();

        // Once the diagram and its word bank take input, taps the box, then the word in the word bank.
        void Fill(string box, string word)
        {
            // Taps are only sent once both locks are off. While either lock is on, the box or the
            // word may not react to the tap.
            Assert.True(WaitFor(() => !Diagram.bIsLockInput && !Diagram.wordBank.bIsLockInput), Screen());
            Assert.Equal("", Do("tap " + box));
            // For example, the dump line "…/wordBank/x/textWord  \"seed\"" is cut at the double
            // space and loses its "/textWord" tail, giving "…/wordBank/x". Single keeps only the
            // word-bank copy, so a box that already shows the same word is never tapped.
            Assert.Equal("", Do("tap " + Paths("/textWord  \"" + word + "\"", "/textWord").Single(p => p.Contains("/wordBank/"))));
        }

        [Fact]
        public void FillDiagramFromWordBankSendsAnswersEndAndShowsResult()
        {
            OpenDiagram(2, "objBtnContinue");
            var s = Screen();
            // Book 2's diagram has a direction text and its own direction audio file on the
            // server.
            Assert.Contains("targetDiagram/textDirection  \"Fill in the diagram and the sentences.\"", s);
            Assert.EndsWith("/files/audio/diagram/direction-2.mp3", Diagram.directionAudioPath);
            // Book 2 has two numbered diagram boxes and one sentence with two small blanks, and
            // the word bank offers each of the four words exactly once.
            Assert.Equal(2, Paths("prefab-textbox-").Count(p => p.EndsWith("/textWord")));
            Assert.Contains("/textID  \"1.\"", s);
            Assert.Contains("/prefab-sentenceText(Clone)  \"helps\"", s);
            foreach (var w in new[] { "seed", "plant", "small", "Water" }) Assert.Single(Paths("/textWord  \"" + w + "\"").Where(p => p.Contains("/wordBank/")));
            var blanks = Paths("prefab-small-textbox(Clone)  <DiagramTextBox>");
            Assert.Equal(2, blanks.Count);

            Fill("prefab-textbox-1", "seed");
            Fill("prefab-textbox-2", "Water");          // wrong: back to the bank, a mistake
            // After the wrong word is sent back, box 2 shows "?" again and input unlocks. Only
            // then can the next Fill go ahead.
            Assert.True(WaitFor(() => !Diagram.bIsLockInput && Shows("prefab-textbox-2/textWord  \"?\"")), Screen());
            Fill("prefab-textbox-2", "plant");
            Fill(blanks[0], "small");
            Fill(blanks[1], "Water");
            Assert.True(WaitFor(() => Shows("btnNext  [button]")), Screen());
            // The filled answer sentence shows the blank's word in bold and in the highlight
            // colour.
            Assert.Contains("/textAnswerSentence  \"<b><color=#0A95FF>Water</color></b> helps the seed grow.\"", Screen());
            // Answers are stored in fill order, one per box, as value and wrong count. Only
            // "plant" has a count of 1, from the earlier "Water" in box 2. The later "Water" in
            // the second blank counts 0.
            Assert.Equal(new[] { "seed/0", "plant/1", "small/0", "Water/0" }, Answers(2).Select(a => a.value + "/" + a.wrongCount));
            // When the diagram ends, the server's book status moves from "3" to "4".
            Assert.True(WaitFor(() => Kid2.State.Book(2).status == "4"));

            Assert.Equal("", Do("tap btnNext"));
            Assert.True(WaitFor(() => Shows("textTitle  \"Result\"")), Screen());
        }

        [Fact]
        public void PreviousDiagramIsDownloadedShownAndPlayable()
        {
            // This opens book 2's diagram, then uses btnPrev to reach diagram 1. That needs a
            // second download.
            OpenDiagram(2, "objBtnContinue");
            Assert.Equal("", Do("tap btnPrev"));
            Assert.Equal("", Do("tap DownloadScript/objBtnDownloadStart"));   // diagram 1's zip, into this book's folder
            Assert.True(WaitFor(() => Shows("textDirection  \"Complete the diagram: how a bee makes honey.\"") && Diagram.bIsCompleteLoading), Screen());
            // Diagram 1 has three numbered boxes, and its answers are stored under book 1, not
            // book 2.
            Assert.Equal(3, Paths("prefab-textbox-").Count(p => p.EndsWith("/textWord")));
            Fill("prefab-textbox-1", "bee");
            Assert.Contains("prefab-textbox-1/textWord  \"bee\"", Screen());
            Assert.True(WaitFor(() => Answers(1).Count == 1), Screen());
            Assert.Equal("bee", Answers(1).Single().value);
        }

        [Fact]
        public void MatchDiagramKeepsRightPairsLinkedAndWrongOnesComeApart()
        {
            // Each question word maps to the text of its right card. The loop looks the cards up
            // by this text, because their order on screen is not fixed.
            var pairs = new Dictionary<string, string> { ["cloud"] = "rain", ["sun"] = "light", ["rain and sun"] = "rainbow" };
            OpenDiagram(3, "objBtnContinue");
            Assert.Contains("targetDiagramMatch/textDirection  \"Match the weather with what it brings.\"", Screen());
            for (int i = 1; i <= 3; i++)
            {
                // Each round waits until item i is shown and the spinner is gone; before that the
                // cards may still be changing.
                Assert.True(WaitFor(() => Shows("targetDiagramMatch/textNum  \"" + i + "\"") && !Shows("AppManager/Spinner")), Screen());
                var q = Paths("targetDiagramMatch/questionCard/matchItem/textWord").Single();
                // The word is the first quoted text on the question card's textWord line.
                var word = Screen().Split('\n').First(l => l.Contains(q)).Split('"')[1];
                var cards = Paths("targetDiagramMatch/exampleCard/matchItems_", "/textWord");
                string Text(string card) => Screen().Split('\n').First(l => l.Contains(card + "/textWord")).Split('"')[1];
                var right = cards.Single(c => Text(c) == pairs[word]);
                if (i == 1)
                {
                    // In the first round a wrong card is tapped first. Single then requires
                    // exactly two example cards, the right one and one other.
                    var wrong = cards.Single(c => c != right);
                    Assert.Equal("", Do("tap " + wrong + "/btnItem"));
                    Assert.Contains(wrong + "/objBgFeedback", Screen());
                    // A wrong card shows feedback, then drops back to its shadow state and stays
                    // unmatched.
                    Assert.True(WaitFor(() => !Shows(wrong + "/objBgFeedback") && Shows(wrong + "/objBgShadow")), Screen());
                }
                Assert.Equal("", Do("tap " + right + "/btnItem"));
                Assert.Contains(right + "/objBgFeedback", Screen());
                Assert.Contains("questionCard/matchItem/objBgFeedback", Screen());
                // Each right match adds one answer on the server, so after round i there are i
                // answers.
                Assert.True(WaitFor(() => Answers(3).Count == i, 20f), Screen());
            }
            // When all three are matched, Next appears and the match set shows its third pair.
            Assert.True(WaitFor(() => Shows("btnNext  [button]") && Shows("matchSet/setItems_2/textNum  \"3\""), 20f), Screen());
            var shown = Screen();
            foreach (var p in pairs)
            {
                var set = Paths("/questionCard/matchItem/textWord  \"" + p.Key + "\"").Single(x => x.Contains("/matchSet/"));
                // Every finished set shows the question and its right answer together, with the
                // answer at matchItems_0.
                Assert.Contains(set.Substring(0, set.IndexOf("/questionCard/")) + "/exampleCard/matchItems_0/textWord  \"" + p.Value + "\"", shown);
            }
            // The stored answer values are the question words. They are compared sorted, so the
            // order in which they were sent does not matter.
            Assert.Equal(pairs.Keys.OrderBy(k => k), Answers(3).Select(a => a.value).OrderBy(v => v));
            Assert.Equal("4", Kid2.State.Book(3).status);
        }

        [Fact]
        public void LanguageAndAudioSettingsAreKeptAndCancelLeavesThem()
        {
            // Book 1's diagram is opened directly with objBtnDiagram, so the server status is left
            // unchanged.
            OpenDiagram(1, "objBtnDiagram");
            Fill("prefab-textbox-1", "bee");
            Fill("prefab-textbox-2", "flower");
            Fill("prefab-textbox-3", "honey");
            Assert.True(WaitFor(() => Diagram.bIsClearQuestion && Shows("btnNext  [button]")), Screen());

            Assert.Equal("", Do("tap btnLocale"));
            Assert.True(WaitFor(() => Shows("objPopupSetting/languageBtns_2/child_1  \"English/Korean\"")), Screen());
            // The game is paused while the settings popup is open, and OK sets the time scale back
            // to 1.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("", Do("tap objPopupSetting/languageBtns_1"));     // KR
            Assert.Equal("", Do("tap objPopupSetting/audioTypeBtns_1"));    // manual
            Assert.Equal("", Do("tap objPopupSetting/btnOK"));
            Assert.Equal(1f, Time.timeScale);
            // OK sends the choices to the server as the locale "ko_KR" and the play mode "N".
            Assert.True(WaitFor(() => Kid2.State.diagramLocale == "ko_KR" && Kid2.State.diagramPlay == "N"));
            // The filled boxes switch to their Korean words, and btnLocale shows "KR" next to the
            // manual audio icon.
            Assert.True(WaitFor(() => Shows("prefab-textbox-1/textWord  \"벌\"") && Shows("prefab-textbox-3/textWord  \"꿀\"")), Screen());
            Assert.Contains("btnLocale/child_3  \"KR\"", Screen());
            Assert.Contains("btnLocale/child_2", Screen());                   // the manual icon

            Assert.Equal("", Do("tap btnLocale"));
            Assert.Equal("", Do("tap objPopupSetting/languageBtns_0"));
            Assert.Equal("", Do("tap objPopupSetting/audioTypeBtns_0"));
            // After other choices are picked, Cancel must keep the time scale at 1, the Korean
            // words, the label and the server state from before.
            Assert.Equal("", Do("tap objPopupSetting/btnCancel"));
            Engine.Run(0.5f);
            Assert.Equal(1f, Time.timeScale);
            Assert.Contains("prefab-textbox-2/textWord  \"꽃\"", Screen());
            Assert.Contains("btnLocale/child_3  \"KR\"", Screen());
            Assert.Equal("ko_KR", Kid2.State.diagramLocale);
            Assert.Equal("N", Kid2.State.diagramPlay);
        }
    }
}
