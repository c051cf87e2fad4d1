// Quiz screen: BookQuizDiagramScript and the quiz scripts, driven through the Player and the server replacement.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lorleria.Http;
using Lorleria.Server;
using UnityEngine;

namespace Lorleria.Tests
{
    /// <summary>
    /// These tests drive the quiz screen by tapping the paths that `screen` prints and polling with
    /// WaitFor. Their checks read the screen text, the quiz scripts' fields and the runs that the
    /// server replacement records for each user. Most tests build on Login and OpenQuiz, and some
    /// pre-answer questions through Seed.
    /// </summary>
    public class QuizTests : AppFixture
    {
        void Login() => LoginAs("kid2", "pass5678");

        // From the book's detail popup, its button (Quiz, or Continue); the book, then the diagram, are downloaded on first use.
        void OpenQuiz(int book, string button = "objBtnQuiz")
        {
            var app = AppManager.Instance;
            // An empty PlayerPrefs entry under the book's isbn means the book is not downloaded
            // yet, so it is downloaded first; otherwise only its detail popup is opened.
            if (PlayerPrefs.GetString(Server.Books.Find(b => b.idx == book).isbn) == "") DownloadBook(book); else OpenBookDetail(book);
            Assert.Equal("", Do("tap bookDetail/" + button));
            // The tap leads to one of two states: a download popup when the diagram is still
            // missing, or the quiz screen directly. Either one ends the wait.
            Assert.True(WaitFor(() => app.objPopupDownloading.activeSelf || app.curScreen == eScreenType.BookQuizDiagram), Screen());
            if (app.objPopupDownloading.activeSelf) Assert.Equal("", Do("tap DownloadScript/objBtnDownloadStart"));
            // Waiting for the popup to close as well keeps the test from going on while the
            // diagram is still downloading.
            Assert.True(WaitFor(() => app.curScreen == eScreenType.BookQuizDiagram && !app.objPopupDownloading.activeSelf), Screen());
        }

        /// <summary>
        /// Posts straight to the server with the access key from the current login, so a login must
        /// come first. The callback sets got, and the poll ends once it is set; the url is the
        /// failure message.
        /// </summary>
        ResponseDao Post(string url, RequestDao dao)
        {
            ResponseDao got = null;
            dao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            RequestManager.Instance.doPost(url, dao, (r, d) => got = d, null);
            Assert.True(WaitFor(() => got != null), url);
            return got;
        }

        // Answers as the app sends them: every item of the first FULL questions, all words but the first of the later word questions (spelling: none).
        void Seed(int book, int full)
        {
            // This starts a new run; the returned quizIndex ties every answer below to it.
            int run = Post(Constants.urlBookStemQuizStart, new RequestDao { bookIndex = book }).quiz.quizIndex;
            var qs = Post(Constants.urlBookStemQuiz, new RequestDao { bookIndex = book }).quiz.questionList;
            for (int n = 0; n < qs.Count; n++)
                foreach (var i in qs[n].type == "VocabularyP" ? qs[n].itemList.Skip(n < full ? 0 : qs[n].category == "S" ? 2 : 1) : n < full ? new[] { new QuizItemListDao() } : new QuizItemListDao[0])
                    Post(Constants.urlBookStemQuizAnswer, new RequestDao { quiz = new RequestBookQuizDao { quizIndex = run, questionIndex = qs[n].idx, itemIndex = i.idx, value = i.word } });
        }

        /// <summary>
        /// FindLast picks the newest quiz run for the book, so after a restart the fresh run is
        /// checked and not the one before it.
        /// </summary>
        Study Run(int book, string user = "kid2") => Server.Users.Find(u => u.id == user).State.runs.FindLast(r => r.quiz && r.book == book);

        /// <summary>
        /// Inactive objects are skipped, so this finds the script of the question being shown, not
        /// a hidden one.
        /// </summary>
        T Quiz<T>() where T : Component => AppManager.Instance.GetUIView(eScreenType.BookQuizDiagram).GetComponentInChildren<T>();

        // Input is taken once the intro is gone, the direction read and the items shown (the quiz scripts' input lock).
        bool Locked() => Quiz<BookQuizDiagramScript>().GetComponentsInChildren<MonoBehaviour>().Any(c =>
            c.GetType().GetField("bIsLockInput", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(c) is true);

        /// <summary>
        /// `screen` prints text as two spaces and then the quoted string, so this matches the whole
        /// text and not a part of a longer one.
        /// </summary>
        bool Shows(string text) => Screen().Contains("  \"" + text + "\"");

        void WaitShown(string text, float s = 15) =>
            Assert.True(WaitFor(() => Shows(text) && !Screen().Contains("Questions\"") && !Locked(), s), "no " + text + ":\n" + Screen());

        // The path `screen` prints for an object (same-named siblings get #2, #3...).
        static string PathTo(Component c)
        {
            var path = "";
            // This walks from the object up to the root and prefixes each name, building the path
            // from the leaf upward.
            for (var t = c.transform; t != null; t = t.parent)
            {
                int k = 0;
                // Counts the earlier siblings that have the same name. For example, with two
                // earlier siblings named "items", k is 2, so this one prints as "items#3", and the
                // first of them gets no suffix.
                for (int i = 0; t.parent != null && t.parent.GetChild(i) != t; i++) if (t.parent.GetChild(i).name == t.name) k++;
                path = t.name + (k > 0 ? "#" + (k + 1) : "") + (path == "" ? "" : "/" + path);
            }
            return path;
        }

        /// <summary>
        /// Do returns an empty string on success; any other text is the error and fails the
        /// assertion.
        /// </summary>
        void Tap(Component c) => Assert.Equal("", Do("tap " + PathTo(c)));

        // The button labelled TEXT (the parent of the text's line in `screen`).
        void TapText(string text, string suffix = "")
        {
            // First throws when no line ends with the text, so a missing label fails the test
            // here.
            var line = Screen().Split('\n').Select(l => l.Trim()).First(l => l.EndsWith("  \"" + text + "\""));
            // The path is the part of the line before the first two-space gap.
            var path = line.Substring(0, line.IndexOf("  ", StringComparison.Ordinal));
            // The last segment is dropped to reach the button that holds the text; the suffix then
            // reaches a child of it, such as "/imgBg".
            Assert.Equal("", Do("tap " + path.Substring(0, path.LastIndexOf('/')) + suffix));
        }

        /// <summary>
        /// Only tiles that are shown and still active can be picked, so a letter that was already
        /// used is not tapped twice.
        /// </summary>
        void TapBank(string word) => Tap(Quiz<WordBank>().words.First(w => w.gameObject.activeSelf && w.bIsActive && w.strWord == word));

        void TapLetters(string word)
        {
            // Before each letter this waits for the lock to clear, since taps are only taken while
            // input is unlocked.
            foreach (var ch in word) { Assert.True(WaitFor(() => !Locked()), Screen()); TapBank(ch.ToString()); }
        }

        // Select (C, D): the examples are loaded once all can be tapped and one is right.
        Diagram.QuizVocabularySelect Select()
        {
            var sel = Quiz<Diagram.QuizVocabularySelect>();
            // The limit of 5 covers the loading of the examples; exactly one correct item is what
            // marks them as loaded.
            Assert.True(WaitFor(() => sel.items.All(i => i.btnItem.interactable) && sel.items.Count(i => i.bIsCorrect) == 1, 5), Screen());
            return sel;
        }

        void TapNext()
        {
            // The Next button must be printed as a button before the tap; until then, the tap path
            // would not resolve.
            Assert.True(WaitFor(() => Screen().Contains("BookQuizDiagramScript/btnNext  [button]"), 15), Screen());
            Assert.Equal("", Do("tap BookQuizDiagramScript/btnNext"));
        }

        void AnswerOrdering()
        {
            WaitShown("Put the sentences in order.");
            var order = new[] { "The bee wakes up.", "The bee flies to a red flower.", "The bee makes honey." };
            for (int i = 0; i < 3; i++)
            {
                Assert.True(WaitFor(() => !Locked()), Screen());
                TapText(order[i]);
                // Each sentence is tapped and then dropped into slot i, which fills the slots in
                // story order.
                Assert.Equal("", Do("tap tfContentsBox/child_" + i));
            }
            TapNext();
        }

        /// <summary>
        /// The state of a step is read from the sprite name of its first Image.
        /// </summary>
        string Step(int i) => Quiz<Lorleria.QuizDiagram.LayoutVocaStep>().VocaStepInfos[i].GetComponentsInChildren<UnityEngine.UI.Image>()[0].sprite.name;

        [Fact]
        public void StartShowsIntroTitleAndStepsAndResumesAtTheNextQuestion()
        {
            Login();
            // The run already has every word question answered except one word, so opening the
            // quiz resumes inside the first question.
            Seed(1, 0);
            OpenQuiz(1);
            Assert.True(WaitFor(() => Screen().Contains("objQuizIntroComplete/introQuestionsInfo_1  \"9 Questions\"")), Screen());
            WaitShown("Match the words with the pictures.");
            Assert.True(Shows("Vocabulary") && Shows("The Busy Bee"), Screen());
            // The quiz shows six vocabulary steps.
            Assert.Equal(6, Quiz<Lorleria.QuizDiagram.LayoutVocaStep>().VocaStepInfos.Count(s => s.gameObject.activeInHierarchy));
            Assert.Equal("_spritesPicture_1", Step(0));      // current step
            Assert.Equal("_spritesTyping_0", Step(3));       // a step to come
            TapBank("bee");
            Assert.Equal("", Do("tap items_0/textBox"));
            // The first question has four words: Seed posted three of them, and this tap sends the
            // fourth.
            Assert.True(WaitFor(() => Run(1).answers.Count(a => a.question == Run(1).answers[0].question) == 4), Screen());
            Assert.Equal("", Do("call BookQuizDiagramScript.ClickBackBtn"));
            // The back button asks first; BtnTwo confirms the leave.
            Assert.Equal("", Do("tap Popup/BtnTwo"));
            Assert.Equal(eScreenType.Main, AppManager.Instance.curScreen);

            OpenQuiz(1);
            // On reopening, the first question is already done, so the quiz resumes at the next
            // one.
            WaitShown("Choose the right picture.");
            Assert.Equal("_spritesPicture_2", Step(0));      // done
            Assert.Equal("_spritesPicture_1", Step(1));
        }

        [Fact]
        public void EachQuestionTypeTakesARightAnswerAfterAWrongOne()
        {
            Login();
            Seed(1, 0);                                       // each word question asks one word
            OpenQuiz(1);
            // match: a wrong word plays the wrong sound and goes back to the bank
            WaitShown("Match the words with the pictures.");
            TapBank("red");
            Assert.Equal("", Do("tap items_0/textBox"));
            Assert.Equal("sound_studycommon_sfx_wrong", AppManager.Instance.activeEffectNoOneShot.clip.name);
            // The wrong word goes back and "?" shows again; the next tap must wait for that and
            // for the lock.
            Assert.True(WaitFor(() => !Locked() && Shows("?")), Screen());
            TapBank("bee");
            Assert.Equal("", Do("tap items_0/textBox"));
            TapNext();
            // select a picture (C: the meaning asked, words to pick), a word (D: the word asked, pictures to pick)
            foreach (var wrongFirst in new[] { false, true })
            {
                WaitShown(wrongFirst ? "Choose the right word." : "Choose the right picture.");
                // A wrong pick is made first on the D question only, which gives it a wrongCount
                // of 1.
                if (wrongFirst) Tap(Select().items.First(i => !i.bIsCorrect).btnItem);
                Tap(Select().items.First(i => i.bIsCorrect).btnItem);
                TapNext();
            }
            // typing: a second wrong word shows the answer and the retry button
            WaitShown("Type the word.");
            Assert.DoesNotContain("btnRetryQuiz", Screen());
            // Both spellings use the letters of "bee". After the first wrong word every tile is
            // active again, as checked next.
            TapLetters("ebe");
            Assert.True(WaitFor(() => !Locked() && Quiz<WordBank>().words.All(w => w.bIsActive), 5), Screen());
            TapLetters("eeb");
            Assert.True(WaitFor(() => Screen().Contains("btnRetryQuiz  [button]") && Screen().Contains("objLayoutCorrect/correctTextBox/textWord  \"bee\"")), Screen());
            TapNext();
            // sound: the word is read, its meaning is picked
            WaitShown("Listen and choose the word.");
            Tap(Quiz<Diagram.QuizVocabularySound>().sentences.First(i => i.bIsCorrect).imgBg);
            TapNext();
            WaitShown("Spell the word you hear.");                // two words: Next only after both
            var typing = Quiz<Diagram.QuizVocabularyTyping>();
            // The word to spell is read from the answer box of the typing script; the test does
            // not know it in advance.
            var spelt = new List<string> { typing.correctTextBox.textWord.text };
            TapLetters(spelt[0]);
            // After the first of two words, only the sub-step Next shows; the question's own Next
            // must stay hidden.
            Assert.True(WaitFor(() => Screen().Contains("BookQuizDiagramScript/btnNextSub  [button]"), 15) && !Screen().Contains("btnNext  [button]"), Screen());
            Assert.Equal("", Do("tap BookQuizDiagramScript/btnNextSub"));
            // The box changing its word marks the second word as loaded.
            Assert.True(WaitFor(() => !Locked() && typing.correctTextBox.textWord.text != spelt[0]), Screen());
            spelt.Add(typing.correctTextBox.textWord.text);
            TapLetters(spelt[1]);
            TapNext();
            // comprehension: a wrong sentence, then the right one; true / false
            WaitShown("What does the bee make?");
            TapText("Milk", "/imgBg");
            Assert.True(WaitFor(() => Quiz<Diagram.QuizComprehension>().sentences[0].imgBg.GetComponent<UnityEngine.UI.Button>().interactable, 5));
            TapText("Honey", "/imgBg");
            TapNext();
            WaitShown("The bee flies to a blue flower.");
            Assert.Equal("", Do("tap itemTrue/imgBg"));
            Assert.True(WaitFor(() => Quiz<Diagram.QuizComprehension>().itemFalse.imgBg.GetComponent<UnityEngine.UI.Button>().interactable, 5));
            Assert.Equal("", Do("tap itemFalse/imgBg"));
            TapNext();
            AnswerOrdering();

            Assert.True(WaitFor(() => Run(1).ended), Screen());
            // The last ten answers are taken; index 8 is the true/false one, so the value check
            // leaves it out.
            var got = Run(1).answers.Skip(Run(1).answers.Count - 10).ToList();   // true/false (9th) resends the comprehension's value
            Assert.Equal(new[] { "bee", "bee", "bee", "bee", "bee", spelt[0], spelt[1], "1", "Ordering Complete" }, got.Where((a, i) => i != 8).Select(a => a.value));
            // Traced: the match has 1 (red), C has 0, D has 1, typing has 2, sound has 0, and the
            // two spellings have 0 each. The comprehension has 1 (Milk), true/false has 1 (True
            // first), and ordering has 0.
            Assert.Equal(new[] { 1, 0, 1, 2, 0, 0, 0, 1, 1, 0 }, got.Select(a => a.wrongCount));
        }

        [Fact]
        public void AWrongPickCountsForItsOwnWordOnly()
        {
            LoginAs("teacher", "teach1234");
            // select a word (book 5) and sound (book 6) ask four words: a wrong pick on the first, none on the second
            foreach (var (book, direction) in new[] { (5, "Choose the right word."), (6, "Listen and choose the word.") })
            {
                OpenQuiz(book);
                WaitShown(direction);
                for (int word = 0; word < 2; word++)
                {
                    if (book == 5)
                    {
                        if (word == 0) Tap(Select().items.First(i => !i.bIsCorrect).btnItem);
                        Tap(Select().items.First(i => i.bIsCorrect).btnItem);
                    }
                    else
                    {
                        var sound = Quiz<Diagram.QuizVocabularySound>();
                        Assert.True(WaitFor(() => !Locked()), Screen());
                        // A wrong choice is taken among the shown sentences only, because hidden
                        // ones cannot be tapped.
                        var wrong = sound.sentences.First(i => i.gameObject.activeSelf && !i.bIsCorrect).imgBg.GetComponent<UnityEngine.UI.Button>();
                        // Waits for the wrong button to be enabled again before the right one is
                        // tapped.
                        if (word == 0) { Tap(wrong); Assert.True(WaitFor(() => wrong.interactable, 5), Screen()); }
                        Tap(sound.sentences.First(i => i.bIsCorrect).imgBg);
                    }
                    // Each word posts its own answer, so the count rises by one per word.
                    Assert.True(WaitFor(() => Run(book, "teacher").answers.Count == word + 1), Screen());
                    if (word == 0)
                    {
                        Assert.True(WaitFor(() => Screen().Contains("BookQuizDiagramScript/btnNextSub  [button]"), 15), Screen());
                        Assert.Equal("", Do("tap BookQuizDiagramScript/btnNextSub"));
                    }
                }
                // The first word has wrongCount 1 and the second has 0: the wrong pick is not
                // carried over.
                Assert.Equal(new[] { 1, 0 }, Run(book, "teacher").answers.Select(a => a.wrongCount));
                Assert.Equal("", Do("call BookQuizDiagramScript.ClickBackBtn"));
                Assert.Equal("", Do("tap Popup/BtnTwo"));
                Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.Main), Screen());
            }
        }

        [Fact]
        public void FillInThenNextQuestionThenTheEndLeadsToTheDiagramIntroWhenTheBookIsNotComplete()
        {
            Login();
            var book = Server.Users.Find(u => u.id == "kid2").State.Book(3);
            // This sets the server's state directly, so Continue opens the quiz without reading
            // the book.
            book.status = "2";                                // book 3 read to its end: its quiz is next
            OpenQuiz(3, "objBtnContinue");
            // vocabulary (book 1 has none): each sentence's blank from the word bank; a wrong word goes back
            Assert.True(WaitFor(() => Screen().Contains("objQuizIntro/introQuestionsInfo_0  \"5 Questions\"")), Screen());
            WaitShown("Fill in the blanks with the right words.");
            Assert.True(Shows("1-4"), Screen());                // question number "1-n"
            var word = new Dictionary<string, string> { ["a white or gray shape in the sky"] = "cloud", ["water that falls from clouds"] = "rain",
                ["the star that gives us light"] = "sun", ["colored arcs in the sky"] = "rainbow" };
            for (int i = 0; i < 4; i++)
            {
                // Reads the first quoted string on the line of item i's description.
                var desc = Screen().Split('\n').First(l => l.Contains("quizVocabulary/items_" + i + "/textVocaDesc")).Split('"')[1].Trim();
                // Only item 0 gets a wrong word first: "sun", or "rain" when the right word is
                // sun.
                foreach (var w in i == 0 ? new[] { word[desc] == "sun" ? "rain" : "sun", word[desc] } : new[] { word[desc] })
                {
                    Assert.True(WaitFor(() => !Locked()), Screen());
                    TapBank(w);
                    Assert.Equal("", Do("tap quizVocabulary/items_" + i + "/textBox"));
                }
            }
            TapNext();
            WaitShown("What do clouds bring?");
            TapText("Rain", "/imgBg");
            TapNext();
            Assert.True(WaitFor(() => Screen().Contains("BookQuizDiagramScript/objDiagramIntro")), Screen());
            Assert.True(Shows("Rain and Sun") && Run(3).ended && book.status == "3", Screen());
            // Item 0's wrong pick counts both on its own word and on the combined answer for all
            // words.
            Assert.Equal(new[] { "cloud:1", "rain:0", "sun:0", "rainbow:0", "cloud,rain,sun,rainbow:1", "2:0" },  // each word, all words, comprehension
                Run(3).answers.Select(a => a.value + ":" + a.wrongCount));
        }

        [Fact]
        public void ResultTakesALikeTheBookDetailAQuizAgainAndAReadAgain()
        {
            Login();
            // Eight questions are answered, so the quiz opens at the ordering question, the last
            // one.
            Seed(1, 8);
            OpenQuiz(1);
            AnswerOrdering();
            Assert.True(WaitFor(() => Shows("Result") && Screen().Contains("objResult/objLikeBtn  [button]")), Screen());
            Assert.True(Shows("Tiny Explorers") && Shows("1:35"), Screen());   // series, reading time
            var book = Server.Users.Find(u => u.id == "kid2").State.books[1];
            Assert.Equal("", Do("tap objResult/objLikeBtn"));
            // The server's like and the shown count must both read 0 after the tap.
            Assert.True(WaitFor(() => book.like == 0 && Screen().Contains("objResult/textLikeCnt  \"0\"")), Screen());

            Assert.Equal("", Do("tap objResult/objBookDetailBtn"));
            Assert.True(WaitFor(() => Screen().Contains("PopupBookDetail/BookDetailScript") && Shows("Ana Reed")), Screen());
            Assert.Equal("", Do("call AppManager.EventBackButton"));
            // Back only closes the detail popup; the result screen stays.
            Assert.True(WaitFor(() => !AppManager.Instance.objPopupBookDetail.activeSelf && Shows("Result")), Screen());

            int runs = Server.Users.Find(u => u.id == "kid2").State.runs.Count;
            Assert.Equal("", Do("tap objResult/objQuizBtn"));
            Assert.True(WaitFor(() => Shows("9 Questions")), Screen());
            WaitShown("Match the words with the pictures.");
            // Quiz again must start a new run on the server, and that run must be unfinished.
            Assert.True(Server.Users.Find(u => u.id == "kid2").State.runs.Count > runs && !Run(1).ended, "no new quiz run");

            // This answers the new run up to ordering, so after leaving and reopening, ordering
            // alone is left again.
            Seed(1, 8);
            Assert.Equal("", Do("call BookQuizDiagramScript.ClickBackBtn"));
            Assert.Equal("", Do("tap Popup/BtnTwo"));
            OpenQuiz(1);
            AnswerOrdering();
            Assert.True(WaitFor(() => Screen().Contains("objResult/objReadBtn  [button]")), Screen());
            Assert.Equal("", Do("tap objResult/objReadBtn"));
            Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.EbookViewer), Screen());
        }

        [Fact]
        public void LeavingAsksFirstAndNoStays()
        {
            Login();
            OpenQuiz(1);
            WaitShown("Match the words with the pictures.");
            Assert.Equal("", Do("call BookQuizDiagramScript.ClickBackBtn"));
            Assert.True(WaitFor(() => Shows("Do you want to stop and leave this book?") && Screen().Contains("Popup/BtnTwo")), Screen());
            // BtnOne keeps the user on the quiz and its question.
            Assert.Equal("", Do("tap Popup/BtnOne"));
            Assert.True(Shows("Match the words with the pictures.") && AppManager.Instance.curScreen == eScreenType.BookQuizDiagram, Screen());
            Assert.Equal("", Do("call BookQuizDiagramScript.ClickBackBtn"));
            Assert.Equal("", Do("tap Popup/BtnTwo"));
            Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.Main && Screen().Contains("UIRoot/Main")), Screen());
            // Leaving does not end the run, so a later open can resume it.
            Assert.False(Run(1).ended);
        }
    }
}
