// My Diagram and My Vocabulary (panels of the Course screen) and Settings, driven as a user would.
using System;
using System.IO;
using System.Linq;
using Lorleria.Server;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Lorleria.Tests
{
    /// <summary>
    /// Holds the Course-screen helpers shared by the My Study tests; the optional data directory
    /// goes to the base fixture, so a subclass can run against a generated copy of the server data.
    /// </summary>
    public abstract class MyStudyFixture : AppFixture
    {
        /// <summary>
        /// Path prefixes of the My Diagram and My Vocabulary panels, joined with child names for T
        /// and On.
        /// </summary>
        protected const string Dia = "objMyDiagram/DiagramScript/", Voca = "objMyVoca/VocabularyScript/";
        protected MyStudyFixture(string dataDir = null) : base(false, dataDir) { }
        protected User Kid2 => Server.Users.First(u => u.id == "kid2");
        protected bool Shows(string text) => Screen().Contains(text);
        /// <summary>
        /// Finds are made relative to the first child of the BookCourse view, so paths passed to T
        /// and On start below it.
        /// </summary>
        static Transform Course => AppManager.Instance.GetUIView(eScreenType.BookCourse).transform.GetChild(0);
        // The text at a path under the Course screen (null when there is none).
        protected static string T(string path) => Course.Find(path)?.GetComponent<TMPro.TMP_Text>()?.text;
        /// <summary>
        /// Returns false both when the path is missing and when the object exists but is inactive
        /// in the hierarchy.
        /// </summary>
        protected static bool On(string path) => Course.Find(path)?.gameObject.activeInHierarchy == true;

        // Logs in and opens the Course screen from the side menu; returns once the course answer is shown.
        protected void OpenCourse(string id, string pw)
        {
            // OpenCourse starts the app itself, so tests that use it do not call Start.
            Start();
            LoginAs(id, pw);
            Assert.Equal("", Do("call DrawerScript.ClickMyCalendar"));
            // A nonzero courseIdx on the request manager is the sign that the course answer has
            // arrived.
            Assert.True(WaitFor(() => Lorleria.Http.RequestManager.Instance.courseIdx != 0), "course not shown:\n" + Screen());
        }

        // Opens My Diagram; returns once that diagram is shown and its replay (words read out) has begun.
        protected void OpenMyDiagram(string title)
        {
            Assert.Equal("", Do("tap btnMyDiagram"));
            // Both conditions are needed: the title confirms which diagram is shown, and a
            // textSoundWord entry with text confirms that the replay has begun.
            Assert.True(WaitFor(() => T(Dia + "textTitle") == title && Shows("/textSoundWord  \"")), "My Diagram:\n" + Screen());
        }
    }

    public class MyStudySettingTests : MyStudyFixture
    {
        [Fact]
        public void MyDiagramReplaysFinishedDiagramsNextPreviousAndAutoPlay()
        {
            foreach (var b in new[] { 2, 3 }) Kid2.State.Book(b).status = "4"; // read, quiz and diagram done (book 1 was)
            Kid2.State.Book(3).lastReadDaysAgo = 3;
            OpenCourse("kid2", "pass5678");
            OpenMyDiagram("[Plants] Seeds Grow Up");
            var s = Screen();
            // The first diagram opens already solved, with the answer word in bold colour, and
            // Previous is disabled at position 1 of 3.
            foreach (var t in new[] { "textCurrentNum  \"1\"", "textTotalNum  \"3\"", "btnPrev  [button disabled]", "textWord  \"plant\"",
                "textAnswerSentence  \"A seed is <b><color=#0A95FF>small</color></b>.\"" }) Assert.Contains(t, s); // shown solved
            Assert.Equal("", Do("tap btnNext"));
            Assert.True(WaitFor(() => Shows("setItems_2/exampleCard/matchItems_0/textWord  \"rainbow\"")), Screen()); // the match pairs
            Assert.Equal(("[Weather] Rain and Sun", "2"), (T(Dia + "textTitle"), T(Dia + "textCurrentNum")));
            Assert.Equal("", Do("tap btnNext"));
            Assert.True(WaitFor(() => Shows("textWord  \"honey\"")), Screen());
            Assert.Equal(("[Animals] The Busy Bee", "3"), (T(Dia + "textTitle"), T(Dia + "textCurrentNum")));
            // At 3 of 3 Next is disabled, so the two Prev taps that follow return to the first
            // diagram.
            Assert.Contains("btnNext  [button disabled]", Screen());
            Assert.Equal("", Do("tap btnPrev"));
            Assert.Equal("", Do("tap btnPrev"));
            Assert.Equal(("[Plants] Seeds Grow Up", "1"), (T(Dia + "textTitle"), T(Dia + "textCurrentNum")));

            // auto-play on, kept when My Diagram opens again: after the replay's audio a 10 s bar, then the next diagram
            Assert.Equal("", Do("tap btnAutoPlay"));
            Assert.Equal("", Do("tap btnCloseMyDiagram"));
            Assert.Equal("", Do("tap btnMyDiagram"));
            // The auto-play choice is stored in PlayerPrefs, and that stored value is what keeps
            // it on after My Diagram is closed and opened again.
            Assert.Equal(1, PlayerPrefs.GetInt("MyDiagramAutoPlay"));
            // The button shows child_0 and hides child_1 while auto-play is on.
            Assert.True(On(Dia + "btnAutoPlay/child_0") && !On(Dia + "btnAutoPlay/child_1"));
            // The 15 s wait covers the replay's audio before the progress bar appears; the 12 s
            // wait covers the 10 s bar before the counter moves to 2.
            Assert.True(WaitFor(() => On(Dia + "objProgressBar"), 15f), Screen());
            Assert.True(WaitFor(() => T(Dia + "textCurrentNum") == "2", 12f), Screen());
        }

        [Fact]
        public void MyDiagramRefusesACourseWithoutOneAndEditingFewerThanFive()
        {
            OpenCourse("kid2", "pass5678");
            // The second course tab has no finished diagram, so My Diagram shows a toast and the
            // panel never opens.
            Assert.Equal("", Do("tap frameTabBtn/tabBtns_1"));
            Assert.Equal("", Do("tap btnMyDiagram"));
            Assert.Contains("Toast  \"There are no completed Diagrams.\"", Screen());
            Assert.False(On("objMyDiagram"));
            Assert.Equal("", Do("tap frameTabBtn/tabBtns_0"));
            OpenMyDiagram("[Animals] The Busy Bee");
            Assert.Equal("", Do("tap comboBoxTitle/objSelectedItem"));
            Assert.Equal("", Do("tap objEditBtn"));
            // Kid2 has fewer than five finished diagrams in this course, so Edit shows a toast and
            // the edit frame stays closed.
            Assert.Contains("Toast  \"You need at least 5 completed diagrams to edit the list.\"", Screen());
            Assert.False(On(Dia + "popupDiagramShowList/frameDiagramListEdit"));
        }

        [Fact]
        public void MyDiagramLanguageAndAudioSettingsAreSaved()
        {
            OpenCourse("kid2", "pass5678");
            OpenMyDiagram("[Animals] The Busy Bee");
            Assert.Equal("EN", T(Dia + "btnLocale/child_3"));
            Assert.Equal("", Do("tap btnLocale"));
            Assert.True(WaitFor(() => Shows("languageBtns_1/child_1  \"Korean\"")), Screen());
            // Time is paused while the settings popup is open, and it runs again once OK is
            // tapped.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("", Do("tap languageBtns_1"));
            Assert.Equal("", Do("tap audioTypeBtns_1"));
            Assert.Equal("", Do("tap objPopupSetting/btnOK"));
            // OK sends both choices to the server, which stores Korean as ko_KR and the second
            // audio option as "N".
            Assert.True(WaitFor(() => Kid2.State.myDiagramLocale == "ko_KR" && Kid2.State.myDiagramPlay == "N"));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("KR", T(Dia + "btnLocale/child_3"));
            Assert.True(On(Dia + "btnLocale/child_2") && !On(Dia + "btnLocale/child_1"));
            Assert.Equal("", Do("tap btnCloseMyDiagram"));
            PlayerPrefs.DeleteAll(); // the server's answer, not the device, brings the settings back
            Assert.Equal("", Do("tap btnMyDiagram"));
            // Reopening reloads the settings from the server and writes index 1 back into both
            // PlayerPrefs keys.
            Assert.True(WaitFor(() => PlayerPrefs.GetInt("idxSeletedLanguageDiagramShow") == 1 && PlayerPrefs.GetInt("idxSeletedAudioDiagramShow") == 1));
            Assert.Equal("KR", T(Dia + "btnLocale/child_3"));
        }

        [Fact]
        public void MyVocabularyFiltersByBookAndDeletesCheckedWords()
        {
            // Adds two words to book 2 next to the word kid2 already has ("flower"), each given a
            // fresh id by the server.
            foreach (var w in new[] { "seed", "water" }) Kid2.State.words.Add(new Word { idx = Server.NextId(), bookIndex = 2, word = w, pageNum = 1 });
            OpenCourse("kid2", "pass5678");
            Assert.Equal("", Do("tap btnMyVoca"));
            Assert.True(WaitFor(() => Shows("textWord  \"flower\"")), Screen());
            Assert.Contains(Voca + "btnDelete  [button disabled]", Screen());
            Assert.Equal("", Do("tap comboBoxTitle/objSelectedItem"));
            Assert.True(WaitFor(() => Shows("prefabItem(Clone)#2/textItem  \"Seeds Grow Up\"")), Screen());
            Assert.Equal("", Do("tap \"itemContainer/prefabItem(Clone)#2\""));
            var s = Screen();
            Assert.DoesNotContain("\"flower\"", s);
            Assert.Contains("objSelectedItem/child_0  \"Seeds Grow Up\"", s);
            Assert.DoesNotContain("textItem  \"Seeds Grow Up\"", s); // the book list closed
            Assert.Contains(Voca + "btnDelete  [button disabled]", s); // nothing checked yet
            // Takes the item's path from the screen line for "seed": for a line "
            // …/prefabItem(Clone)#1/textWord  \"seed\"", trimming and cutting at "/textWord"
            // leaves "…/prefabItem(Clone)#1", which leads to its btnSelect.
            var seed = s.Split('\n').First(l => l.Contains("textWord  \"seed\"")).Trim().Split("/textWord")[0];
            Assert.Equal("", Do("tap " + seed + "/btnSelect"));
            // Delete stays disabled until at least one word is checked.
            Assert.Contains(Voca + "btnDelete  [button]", Screen());
            Assert.Equal("", Do("tap btnDelete"));
            Assert.Contains("Popup/Text  \"Delete the 1 selected words?\"", Screen());
            Assert.Equal("", Do("tap BtnTwo"));
            Assert.True(WaitFor(() => !Shows("textWord  \"seed\"")), Screen());
            Assert.Contains("textWord  \"water\"", Screen());
            // The server's list is sorted before comparing, so the order in which words were
            // stored does not matter.
            Assert.Equal(new[] { "flower", "water" }, Kid2.State.words.Select(w => w.word).OrderBy(w => w));
        }

        [Fact]
        public void SettingsVersionManualQuitAndLogout()
        {
            OpenCourse("kid2", "pass5678");
            Assert.Equal("", Do("call DrawerScript.ClickSetting"));
            var s = Screen();
            Assert.Contains("SettingScript/textVersion  \"Version 1.0.0\"", s);
            // The platform is left at its default here, so the mobile-data switch is missing from
            // the screen.
            Assert.DoesNotContain("objLteOnOff", s); // desktop: no mobile-data switch
            // The manual is opened through OpenURL, which Printed captures from the output, and
            // the current screen becomes Webview.
            Assert.Contains("OpenURL: https://lorleria.example/manual.pdf", Printed(() => Assert.Equal("", Do("call SettingScript.ClickManual"))));
            Assert.Equal(eScreenType.Webview, AppManager.Instance.curScreen);
            Assert.Equal("", Do("call DrawerScript.ClickSetting"));
            Assert.Equal("", Do("call SettingScript.ClickQuit"));
            Assert.Contains("Popup/Text  \"Do you want to quit the app?\"", Screen());
            Assert.Equal("", Do("tap BtnTwo"));
            // Confirming Quit only sets the engine's QuitRequested flag, so the same session can
            // go on to test Logout.
            Assert.True(Engine.QuitRequested);
            Assert.Equal("", Do("call SettingScript.ClickLogout"));
            Assert.Equal("", Do("tap BtnTwo"));
            Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.Login && Shows("btnLogin  [button]")), Screen());
            // Logout clears the stored accessKey as well as returning to the Login screen.
            Assert.Equal("", PlayerPrefs.GetString("accessKey"));
        }

        [Fact]
        public void SettingsParentCodeTurnsMobileDataDownloadsOnOnAPhone()
        {
            // Setting the platform to Android before the app starts makes the mobile-data controls
            // appear.
            Engine.Platform = RuntimePlatform.Android;
            var teacher = Server.Users.First(u => u.id == "teacher"); // parent code 0000
            OpenCourse("teacher", "teach1234");
            Assert.Equal("", Do("call DrawerScript.ClickSetting"));
            Assert.True(WaitFor(() => Shows("uiToggleLte  [toggle off]")), Screen());
            Assert.Equal("", Do("call SettingScript.ClickLteCheckOnOff"));
            Assert.True(WaitFor(() => Shows("textDownloadStatus  \"Downloads over mobile data are off.\"")), Screen());
            Assert.Equal("", Do("tap objBtnParentsCheck"));
            Assert.True(WaitFor(() => Shows("textDownloadStatus  \"Enter the code your parent gave you.\"")), Screen());
            Assert.Equal("", Do("tap objBtnAuthNumberConfirm"));
            // Confirming with an empty field brings up a popup before any code is checked.
            Assert.Contains("Popup/Text  \"입력된 인증번호가 없습니다.\"", Screen());
            Assert.Equal("", Do("tap BtnOne"));
            Assert.Equal("", Do("type inputFieldConfirmNum 9999"));
            Assert.Equal("", Do("tap objBtnAuthNumberConfirm"));
            Assert.True(WaitFor(() => Shows("Popup/Text  \"The code is incorrect. Please try again.\"")), Screen());
            // A wrong code changes nothing: the server still holds "N" and PlayerPrefs still holds
            // 0.
            Assert.Equal(("N", 0), (teacher.State.lte, PlayerPrefs.GetInt("LteCheckOnOff")));
            Assert.Equal("", Do("tap BtnOne"));
            Assert.Equal("", Do("type inputFieldConfirmNum 0000"));
            Assert.Equal("", Do("tap objBtnAuthNumberConfirm"));
            Assert.True(WaitFor(() => Shows("uiToggleLte  [toggle on]") && !Shows("objPanelLteOnOff")), Screen());
            // The right code turns the setting on both on the server ("Y") and on the device (1),
            // and closes the code panel.
            Assert.Equal(("Y", 1), (teacher.State.lte, PlayerPrefs.GetInt("LteCheckOnOff")));
            Assert.Equal("", Do("call SettingScript.ClickLteCheckOnOff")); // off again: the consent is cancelled on the server
            Assert.True(WaitFor(() => teacher.State.lte == "N" && Shows("uiToggleLte  [toggle off]")), Screen());
        }

        [Fact]
        public void MyDiagramListPickAndEditRecentTopicScheduleSaved() // the teacher has finished 5 Bullfrog diagrams
        {
            const string list = Dia + "popupDiagramShowList/frameDiagramList/", edit = "frameDiagramListEdit/";
            // Reads the toast text directly, so each tap's running count can be compared exactly.
            string Toast() => AppManager.Instance.transform.Find("Toast").GetComponent<TMPro.TMP_Text>().text;
            OpenCourse("teacher", "teach1234");
            Assert.Equal("", Do("tap frameTabBtn/tabBtns_1"));
            OpenMyDiagram("[Plants] Fruit and Nuts");
            Assert.Equal("", Do("tap comboBoxTitle/objSelectedItem"));
            Assert.True(WaitFor(() => T(list + "textTotalCount") == "5"), Screen());
            // The list popup pauses time (timeScale 0); choosing an item closes it and sets
            // timeScale back to 1.
            Assert.Equal(("5", 0f), (T(list + "textCurrentCount"), Time.timeScale));
            // The fourth list item opens the diagram at position 3, Wind Power.
            Assert.Equal("", Do("tap \"scrollRectDiagramShowList/itemContainer/prefabItem(Clone)#3\""));
            Assert.True(WaitFor(() => T(Dia + "textTitle") == "[Weather] Wind Power"), Screen());
            Assert.Equal(("3", false, 1f), (T(Dia + "textCurrentNum"), On(Dia + "popupDiagramShowList"), Time.timeScale));

            Assert.Equal("", Do("tap comboBoxTitle/objSelectedItem"));
            Assert.Equal("", Do("tap objEditBtn"));
            Assert.Equal("", Do("tap btnSelect01")); // the latest 15
            // The teacher has only 5 finished diagrams, so selecting the latest picks 5; tapping
            // one of them unselects it, leaving 4.
            Assert.Equal("Selected 5", Toast());
            Assert.Equal("", Do("tap \"pnlRecent/scrollRectCtrl/itemContainer/prefabItem(Clone)#2\""));
            Assert.Equal("Selected 4", Toast());
            Assert.Equal("", Do("tap objSaveBtn"));
            // Saving with fewer than 5 selected is refused with a toast.
            Assert.Equal("Please select at least 5 diagrams.", Toast());
            Assert.Equal("", Do("tap pnlRecent/btnAll")); // all selected: its "on" child shows
            Assert.True(On(Dia + "popupDiagramShowList/" + edit + "pnlRecent/btnAll/child_1"));

            Assert.Equal("", Do("tap " + edit + "comboBox/objSelectedItem"));
            // Switching to Schedule starts a new selection, so a single tap there reports 1.
            Assert.Equal("", Do("tap comboBox/items_2"));
            Assert.Contains("objSelectedItem/child_0  \"Schedule\"", Screen());
            Assert.Equal("", Do("tap \"pnlSchedule/scrollRectCtrl/itemContainer/prefabItem(Clone)\""));
            Assert.Equal("Selected 1", Toast());

            Assert.Equal("", Do("tap " + edit + "comboBox/objSelectedItem"));
            Assert.Equal("", Do("tap comboBox/items_1"));
            var s = Screen();
            Assert.Contains("objSelectedItem/child_0  \"Topic A-Z\"", s);
            foreach (var t in new[] { "alphabetButtons_0/child_0  \"A\"", "alphabetButtons_1/child_0  \"P\"", "alphabetButtons_2/child_0  \"W\"" }) Assert.Contains(t, s);
            // Tapping a topic heading selects all of that topic's diagrams, and the count adds up:
            // Animals 1, then Plants 3 for 4, then Weather 1 for 5.
            foreach (var (item, n) in new[] { ("", 1), ("#3", 4), ("#7", 5) }) // all of Animals, Plants, Weather
            {
                Assert.Equal("", Do($"tap \"pnlTopic/scrollRectCtrl/itemContainer/prefabItem(Clone){item}/objTopicName\""));
                Assert.Equal("Selected " + n, Toast());
            }
            Assert.Equal("", Do("tap objSaveBtn"));
            // After saving, the list holds 5 diagrams and its first entry is Frog Life, which is
            // why My Diagram reopens on it.
            Assert.Equal(("5", "Frog Life"), (T(list + "textCurrentCount"), T(list + "scrollRectDiagramShowList/itemContainer/prefabItem(Clone)/textBookTitle")));
            Assert.Equal("", Do("tap popupDiagramShowList/btnClose"));
            Assert.Equal("", Do("tap btnCloseMyDiagram")); // the edited list (by topic) stays
            OpenMyDiagram("[Animals] Frog Life");
        }

        // A copy of the server data where kid2 also finished n more Pogo books (match diagrams like book 3's), each a day older.
        internal static string ManyDiagramsData(int n)
        {
            // A fresh GUID in "N" form gives each fixture instance its own folder, so tests
            // running side by side do not share files.
            var dir = Path.Combine(Path.GetTempPath(), "lorleria-data-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Only the top-level files of the data folder are copied.
            foreach (var f in Directory.GetFiles(FindData())) File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            // The data files may hold comments, which the parser is told to skip.
            JToken Read(string name) => JToken.Parse(File.ReadAllText(Path.Combine(dir, name)), new JsonLoadSettings { CommentHandling = CommentHandling.Ignore });
            JArray books = (JArray)Read("books.json");
            JToken diagrams = Read("diagrams.json"), state = Read("state.json");
            var topics = new[] { "T01", "T02", "T03" };
            for (int i = 1; i <= n; i++)
            {
                int idx = 100 + i;
                // Each new book is a deep copy of the third entry, so the original stays
                // unchanged.
                var b = (JObject)books[2].DeepClone();
                b["idx"] = b["seq"] = idx;
                // For i = 1 the index is 101, so the ISBN becomes "97911000" + "00101".
                b["isbn"] = "97911000" + idx.ToString("D5");
                b["title"] = "Book " + i.ToString("D2");
                // Topics rotate with i % 3: i = 1 gives T02, i = 2 gives T03, i = 3 gives T01.
                b["topic"] = topics[i % 3];
                books.Add(b);
                // Each new book gets a copy of book 3's diagram, keyed by its own index.
                diagrams["books"][idx.ToString()] = diagrams["books"]["3"].DeepClone();
                // With n = 36, lastReadDaysAgo runs from 11 to 46, so each later book counts as
                // read a day earlier.
                state["kid2"]["books"][idx.ToString()] = new JObject { ["status"] = "4", ["readCount"] = 1, ["lastReadDaysAgo"] = 10 + i };
            }
            File.WriteAllText(Path.Combine(dir, "books.json"), books.ToString());
            File.WriteAllText(Path.Combine(dir, "diagrams.json"), diagrams.ToString());
            File.WriteAllText(Path.Combine(dir, "state.json"), state.ToString());
            return dir;
        }
    }

    // More than 35 finished diagrams in a course: My Diagram shows the latest 25, and saving them all is refused.
    public class MyDiagramListTests : MyStudyFixture
    {
        /// <summary>
        /// Adds 36 finished books on top of the one kid2 already has in this course, for 37 in
        /// total.
        /// </summary>
        public MyDiagramListTests() : base(MyStudySettingTests.ManyDiagramsData(36)) { }

        public override void Dispose()
        {
            base.Dispose();
            // Runs after the base teardown and removes the temporary data copy, which is the
            // server's data directory for this fixture.
            Directory.Delete(Server.DataDir, true);
        }

        [Fact]
        public void ShowsTheLatest25AndRefusesSavingMoreThan35()
        {
            OpenCourse("kid2", "pass5678");
            OpenMyDiagram("[Animals] The Busy Bee");
            // The player caps the replay at the latest 25, although 37 are finished.
            Assert.Equal("25", T(Dia + "textTotalNum"));
            Assert.Equal("", Do("tap comboBoxTitle/objSelectedItem"));
            // The list counts all 37: the 36 added books plus the Busy Bee.
            Assert.True(WaitFor(() => T(Dia + "popupDiagramShowList/frameDiagramList/textTotalCount") == "37"), Screen());
            Assert.Equal("", Do("tap objEditBtn"));
            Assert.Equal("", Do("tap pnlRecent/btnAll"));
            Assert.Equal("", Do("tap objSaveBtn"));
            // Selecting all 37 goes over the 35 limit, so the save is refused and the edit frame
            // stays open.
            Assert.Equal("You can select up to 35 diagrams.", AppManager.Instance.transform.Find("Toast").GetComponent<TMPro.TMP_Text>().text);
            Assert.True(On(Dia + "popupDiagramShowList/frameDiagramListEdit"));
        }
    }
}
