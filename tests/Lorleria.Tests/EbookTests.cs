/*
 * Drives the ebook viewer end to end. Each test logs in, downloads a book from its detail popup,
 * opens it, then taps objects or calls viewer methods through the Player's commands. It checks
 * both the printed screen and the BookState the fixture server keeps. Open chains LoginAs,
 * DownloadBook and Read. Leave returns to Main, and OpenBookDetail followed by Read reopens the
 * already downloaded book. That is how tests check what survives a reopen, such as the last page,
 * the speed, auto-play and saved words. Turn waits out the viewer's turn lock before each tap.
 * Audio and highlight checks read the viewer's AudioSource and page data directly.
 */
using System.Linq;
using UnityEngine;

namespace Lorleria.Tests
{
    // The ebook viewer (read, listen, words, book end, result, view, teacher tools).
    public class EbookTests : AppFixture
    {
        /// <summary>
        /// The viewer is read from AppManager on every access, so it stays valid after the app is
        /// restarted.
        /// </summary>
        static EbookViewerScript V => AppManager.Instance.eBookViewerScript;
        /// <summary>
        /// Tests identify what is playing by clip name. "PageN" is the clip of page N.
        /// </summary>
        static AudioSource Audio => V.GetComponent<AudioSource>();
        bool Shows(string text) => Screen().Contains(text);
        /// <summary>
        /// This is the server's live book state for the user. Values read inside WaitFor therefore
        /// pick up reports as the app sends them.
        /// </summary>
        Server.BookState Book(int idx, string user = "kid2") => Server.Users.First(u => u.id == user).State.Book(idx);
        /// <summary>
        /// This is the fill of the first highlight box of the page's first sentence. The checks
        /// expect 1 while the sentence is highlighted and 0 when it is not.
        /// </summary>
        static float Fill(int page) => V.listPageData.First(p => p.pageIndex == page).sentenceList[0].rectList[0].imgBox.fillAmount;

        // Logs in, downloads the book from its detail popup and opens it there; returns when the page audio plays.
        void Open(int idx, string user = "kid2", string pw = "pass5678")
        {
            LoginAs(user, pw);
            DownloadBook(idx);
            Read();
        }

        // Taps the detail popup's read / continue / read again button.
        void Read()
        {
            // The shown button depends on the book's status. First throws if none of the three is
            // on screen.
            var btn = new[] { "objBtnRead", "objBtnContinue", "objBtnReadComplete" }.First(b => Shows("bookDetail/" + b + "  [button]"));
            Assert.Equal("", Do("tap bookDetail/" + btn));
            // The Pause button is taken as the sign that the book opened with its audio playing,
            // with up to 20 s allowed.
            Assert.True(WaitFor(() => Shows("objBtnPause  [button]"), 20), "book not opened:\n" + Screen());
        }

        // The back button and the confirm popup's Yes; returns on Main.
        void Leave()
        {
            // Back is called rather than tapped, and the confirm popup must appear at once,
            // without a frame passing.
            Assert.Equal("", Do("call EbookViewerScript.ClickBackBtn"));
            Assert.Contains("Popup/Text  \"Do you want to stop and leave this book?\"", Screen());
            Assert.Equal("", Do("tap Popup/BtnTwo"));
            Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.Main), Screen());
        }

        void Turn(string button, string word)
        {
            Engine.Run(0.5f); // a turn within 0.3 s of the last one is ignored (CoLockMoveInput)
            Assert.Equal("", Do("tap " + button));
            // The turn counts as done when the first word button of the new spread's page appears.
            Assert.True(WaitFor(() => Shows(word + "  [button]")), Screen());
        }

        [Fact]
        public void ReadPageByPageAndResumeAtLastPage()
        {
            Open(3);
            // The opening spread shows both of its pages, each with its word buttons.
            Assert.Contains("pcPageObjs_0/objHorizonMode/imgPage01/Clouds  [button]", Screen());
            Assert.Contains("pcPageObjs_0/objHorizonMode/imgPage02/sun  [button]", Screen());
            Assert.DoesNotContain("btnWriting", Screen()); // teacher tools only for teachers
            Assert.DoesNotContain("btnBookScript", Screen());
            // Opening reports the two pages of the first spread as read.
            Assert.True(WaitFor(() => Book(3).readPages.Count == 2));
            Turn("objBtnNextScreen", "imgPage01/Look");
            // A turn forward moves lastPage from 0 to 2 and adds the newly shown page to
            // readPages.
            Assert.True(WaitFor(() => Book(3).lastPage == 2 && Book(3).readPages.Contains(3)), "turn not reported");
            Assert.True(Book(3).readSec >= 1);
            Turn("objBtnPrevScreen", "imgPage01/Clouds");
            Assert.True(WaitFor(() => Book(3).lastPage == 0));
            Turn("objBtnNextScreen", "imgPage01/Look");
            Assert.True(WaitFor(() => Book(3).lastPage == 2));
            Leave();
            OpenBookDetail(3);
            Read();
            Assert.Contains("imgPage01/Look  [button]", Screen());
            // When the book is reopened, the slider sits at the lastPage that was saved.
            Assert.Equal(2f, V.pageSlider.value);
        }

        [Fact]
        public void ListenWithHighlightSpeedAndAutoPlay()
        {
            Open(3);
            // After opening, the clip named Page1 is the one playing.
            Assert.Equal("Page1", Audio.clip.name);
            Assert.True(WaitFor(() => Fill(1) == 1f, 3), "sentence not highlighted");
            Assert.Equal("", Do("tap objBtnPause"));
            Assert.True(Shows("objBtnPlay  [button]") && !Audio.isPlaying);
            float at = Audio.time;
            Engine.Run(0.5f);
            // While paused, audio time does not move during half a second of engine time.
            Assert.Equal(at, Audio.time);
            Assert.Equal("", Do("tap objBtnPlay"));
            Assert.True(Audio.isPlaying && Shows("objBtnPause  [button]"));

            Assert.Equal("", Do("tap objBtnPrevAudio"));
            // The previous-sentence button moves back to page 0's clip and highlights its sentence
            // within 3 s.
            Assert.True(WaitFor(() => Audio.clip.name == "Page0" && Audio.isPlaying && Fill(0) == 1f, 3), "previous sentence not played");
            Assert.Equal("", Do("tap objBtnNextAudio"));
            Assert.True(WaitFor(() => Audio.clip.name == "Page1" && Audio.isPlaying, 3), "next sentence not played");

            Assert.Equal("", Do("call EbookViewerScript.ClickTextHighlight"));
            Engine.Run(0.5f);
            // With highlighting off, audio keeps playing but the sentence fill stays 0. The second
            // call turns highlighting back on.
            Assert.True(Audio.isPlaying && Fill(1) == 0f);
            Assert.Equal("", Do("call EbookViewerScript.ClickTextHighlight"));

            Assert.Equal("", Do("tap objBtnSpeed"));
            // Speed option 3 is 1.5x, shown as a label and applied as the AudioSource pitch.
            Assert.Equal("", Do("call ToggleAudioSpeed.ClickToggleSpeed 3"));
            Assert.Contains("objToggleSpeed/textAudioSpeed  \"1.5x\"", Screen());
            Assert.Equal(1.5f, Audio.pitch);
            Assert.True(WaitFor(() => !Audio.isPlaying, 5)); // the right-hand page ended
            Assert.Equal("", Do("tap objBtnToggleAutoPlayOff"));
            Assert.Contains("objBtnToggleAutoPlayOn  [button]", Screen());
            // Auto-play turned on after a spread's audio has ended turns to the next spread and
            // plays Page2.
            Assert.True(WaitFor(() => Shows("imgPage01/Look  [button]") && Audio.clip.name == "Page2" && Audio.isPlaying, 8), "auto-play did not turn the page");

            Leave();
            OpenBookDetail(3);
            Read();
            Assert.Equal("", Do("tap objBtnSpeed"));
            // The speed and auto-play choices are still in place after the book is left and
            // reopened.
            Assert.Contains("objToggleSpeed/textAudioSpeed  \"1.5x\"", Screen());
            Assert.Contains("objBtnToggleAutoPlayOn  [button]", Screen());
            Assert.Equal(1.5f, Audio.pitch);
        }

        [Fact]
        public void AutoPlayTurnedOnAtTheLastSpreadStaysThere()
        {
            Open(3);
            Turn("objBtnNextScreen", "imgPage01/Look");
            Turn("objBtnNextScreen", "imgPage01/Puddles");
            // Reaching the last spread brings up the finish popup. BtnOne closes it and stays in
            // the viewer.
            Assert.True(WaitFor(() => Shows("Popup/Text  \"You finished the book! Go on to the quiz and diagram?\""), 10), Screen());
            Assert.Equal("", Do("tap Popup/BtnOne"));
            Assert.True(WaitFor(() => !Audio.isPlaying, 8));
            Assert.Equal("", Do("tap objBtnToggleAutoPlayOff"));
            Engine.Run(1f);
            // With auto-play on at the last spread, nothing turns, and a backward turn still
            // works.
            Assert.True(Shows("imgPage01/Puddles  [button]"), Screen());
            Turn("objBtnPrevScreen", "imgPage01/Look");
        }

        [Fact]
        public void TapWordHearSaveAndRemoveIt()
        {
            // This list belongs to the server's user. It grows and shrinks as the app saves and
            // removes words.
            var words = Server.Users.First(u => u.id == "kid2").State.words;
            Open(3);
            // This is the sound box opened under the Clouds word. Its children are child_0
            // (close), child_1 (play, with a playing mark at child_1/child_0) and child_2 (save,
            // with a saved mark at child_2/child_0).
            const string box = "Clouds/prefabWordSaveSoundBox(Clone)/";
            Assert.Equal("", Do("tap imgPage01/Clouds"));
            Assert.Contains(box + "child_2  [button]", Screen());
            Assert.Equal("", Do("tap " + box + "child_1"));
            Assert.True(Audio.isPlaying && Audio.clip.name == "Page0" && Shows(box + "child_1/child_0"), "word not played");
            // The word plays a part of page 0's clip and stops before 1 s, which clears the
            // playing mark.
            Assert.True(WaitFor(() => !Shows(box + "child_1/child_0"), 3) && Audio.time < 1f, "word sound did not stop at its end");

            Assert.Equal("", Do("tap " + box + "child_2"));
            Assert.True(WaitFor(() => Shows("Toast  \"The word was saved to My Vocabulary.\"")), Screen());
            var w = words.Single(x => x.bookIndex == 3);
            // The saved word records page 0, word 0, the word itself and its sentence.
            Assert.Equal((0, 0, "Clouds", "Clouds bring the rain."), (w.pageNum, w.wordNum, w.word, w.sentence));
            Assert.Contains(box + "child_2/child_0", Screen());
            // A saved word's box is filled (1) on the page, and it stays filled after the book is
            // reopened.
            Assert.Equal(1f, V.listPageData.First(p => p.pageIndex == 0).wordBoxDatas[0].imgBox.fillAmount);
            Assert.Equal("", Do("tap " + box + "child_0"));
            // Closing the box removes it from the screen.
            Assert.DoesNotContain(box, Screen());

            Leave();
            OpenBookDetail(3);
            Read();
            Assert.Equal(1f, V.listPageData.First(p => p.pageIndex == 0).wordBoxDatas[0].imgBox.fillAmount);
            Assert.Equal("", Do("tap imgPage01/Clouds"));
            Assert.Contains(box + "child_2/child_0", Screen());
            Assert.Equal("", Do("tap " + box + "child_2"));
            Assert.True(WaitFor(() => Shows("Toast  \"The word was removed from My Vocabulary.\"")), Screen());
            // Tapping save on a word that is already saved removes it, both on the server and from
            // the saved mark.
            Assert.DoesNotContain(words, x => x.bookIndex == 3);
            Assert.DoesNotContain(box + "child_2/child_0", Screen());
        }

        [Fact]
        public void AWordSavedBeforeShowsSavedOnItsPage()
        {
            Open(1);
            // In the seeded server data the word "flower" is already saved, so its box on page 1
            // opens filled.
            var flower = V.listPageData.First(p => p.pageIndex == 1).wordBoxDatas[6];
            Assert.Equal(("flower", 1, 1f), (flower.word, flower.wordIdx, flower.imgBox.fillAmount));
        }

        [Fact]
        public void FinishBookGoesToQuizGuideBeforeAllPagesRead()
        {
            Open(3);
            const string guide = "objQuizDiagramBtn/objGuideQuizDiagram";
            Assert.DoesNotContain(guide, Screen());
            Assert.Equal("", Do("tap objQuizDiagramBtn"));
            // Tapping the quiz button before the book is finished shows a guide, not a popup. The
            // guide hides itself within 4 s.
            Assert.Contains(guide, Screen());
            Assert.False(PopupManager.Instance.CheckShowPopup());
            Assert.True(WaitFor(() => !Shows(guide), 4), "guide not hidden");

            Turn("objBtnNextScreen", "imgPage01/Look");
            // The read end is only reported once the last spread is reached, together with status
            // "2".
            Assert.False(Book(3).readEnded);
            Turn("objBtnNextScreen", "imgPage01/Puddles");
            Assert.True(WaitFor(() => Book(3).readEnded && Book(3).status == "2"), "book end not reported");
            Assert.True(WaitFor(() => Shows("Popup/Text  \"You finished the book! Go on to the quiz and diagram?\""), 10), Screen());
            // BtnTwo on the finish popup goes to the quiz screen in quiz mode.
            Assert.Equal("", Do("tap Popup/BtnTwo"));
            Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.BookQuizDiagram));
            Assert.True(AppManager.Instance.bIsPlayQuiz);
        }

        // Reads a finished book to its end and opens the result from the popup.
        void FinishToResult()
        {
            // The book is already finished, so a single turn from the opening spread reaches its
            // end, and the popup asks about the result.
            Turn("objBtnNextScreen", "imgPage01/The");
            Assert.True(WaitFor(() => Shows("Popup/Text  \"You finished the book again! See your result?\""), 10), Screen());
            Assert.Equal("", Do("tap Popup/BtnTwo"));
            Assert.True(WaitFor(() => Shows("objResult/textSeriesName  \"Tiny Explorers\"")), Screen());
        }

        [Fact]
        public void ReadingResultWithLikeDetailReadAgainAndQuiz()
        {
            var book = Book(1);
            (book.rewardStar, book.rewardTrophy) = (3, 1);
            Open(1);
            FinishToResult();
            // This formats m:ss; for example, 75 s gives "1:15".
            string Time(int sec) => $"{sec / 60}:{sec % 60:00}";
            var s = Screen();
            foreach (var t in new[] { "textReadCnt  \"1\"", "textReadTotalCnt  \"3\"", "readTime/textTime  \"" + Time(book.readSec) + "\"",
                "textRewardStarBox/textRewardStar  \"3\"", "textRewardTrophyBox/textRewardTrophy  \"1\"", "textMissionCnt  \"0\"", "textMissionTotalCnt  \"1\"",
                "textSeriesBeforeCnt  \"2\"", "textSeriesReadCnt  \"1\"", "textLikeCnt  \"1\"" })
                Assert.Contains("objResult/" + t, s);
            // Finishing again is counted on the server, and the read end is marked.
            Assert.True(book.readCount == 2 && book.readEnded);

            Assert.Equal("", Do("tap objResult/objLikeBtn"));
            Assert.True(WaitFor(() => Shows("Toast  \"Removed from My Favorite\"")), Screen());
            Assert.Contains("objResult/textLikeCnt  \"0\"", Screen());
            // Tapping like on a liked book removes it. The count on the result and the server's
            // like flag both drop to 0.
            Assert.Equal(0, book.like);

            Assert.Equal("", Do("tap objResult/objBookDetailBtn"));
            Assert.True(WaitFor(() => Shows("bookDetail/textBookName  \"The Busy Bee\"")), Screen());
            Assert.Equal("", Do("call AppManager.EventBackButton"));
            // Back closes only the detail popup, and the result stays open in the viewer.
            Assert.False(AppManager.Instance.objPopupBookDetail.activeSelf);
            Assert.Equal(eScreenType.EbookViewer, AppManager.Instance.curScreen);
            Assert.Contains("objResult/objReadBtn  [button]", Screen());

            int reading = book.readIndex;
            Assert.Equal("", Do("tap objResult/objReadBtn"));
            Assert.True(WaitFor(() => Shows("objBtnPause  [button]") && !Shows("objResult")), Screen());
            Assert.Contains("pcPageObjs_0/objHorizonMode/imgPage01/The  [button]", Screen());
            // Reading again starts a new read with a new readIndex and clears readEnded. It
            // restarts at the first spread.
            Assert.True(book.readIndex != reading && !book.readEnded && V.pageSlider.value < 2);
            // The new read shows three progress markers, not a second set.
            Assert.True(WaitFor(() => Shows("imgPage01/The  [button]") && V.tfContainerPageProgress.childCount == 3, 3), "progress markers doubled");

            FinishToResult();
            Assert.Equal("", Do("tap objResult/objQuizBtn"));
            Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.BookQuizDiagram));
            // The result's quiz button opens the quiz, not the diagram.
            Assert.True(AppManager.Instance.bIsPlayQuiz && !AppManager.Instance.bIsPlayDiagram);
        }

        [Fact]
        public void ChangeViewOnPhoneAndLeave()
        {
            // A phone build cannot start a download here (DownloadScript.ClickCheckWifi's UNITY_ANDROID branch is not compiled),
            // so the book is downloaded by the desktop app, then the app starts again as a phone on the same data folder.
            LoginAs("kid2", "pass5678");
            DownloadBook(3);
            Engine.Reset();
            Engine.Platform = RuntimePlatform.Android;
            // The engine is reset but the data folder is kept, so the restarted phone app reaches
            // Main without logging in again.
            Start();
            Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.Main), Screen());
            OpenBookDetail(3);
            Read();
            // On a phone the viewer menus start hidden. ClickMenuOnOff shows the bottom bar and
            // its close guide, then hides them again.
            Assert.DoesNotContain("uiViewTop", Screen());
            Assert.Equal("", Do("call EbookViewerScript.ClickMenuOnOff"));
            Assert.Contains("EbookViewerScript/uiViewBottom", Screen());
            Assert.Contains("EbookViewerScript/uiViewGuideMenuClose", Screen());
            Assert.Equal("", Do("call EbookViewerScript.ClickMenuOnOff"));
            Assert.DoesNotContain("uiViewBottom", Screen());

            Assert.Contains("EbookViewerScript/objBtnSwitchingScreen", Screen());
            Assert.Equal("", Do("call EbookViewerScript.EnableEbookSetting true"));
            Assert.True(WaitFor(() => Shows("uiToggleTwoPage  [toggle off]"), 2), Screen());
            Assert.Equal("", Do("call EbookViewerScript.ClickToggleLandscapeMode false"));
            Assert.True(AppManager.Instance.bIsPortraitMode && UnityEngine.Screen.orientation == ScreenOrientation.Portrait);
            Assert.Equal("", Do("call EbookViewerScript.EnableEbookSetting false"));
            // Landscape mode off gives portrait orientation, one page per screen under
            // objVerticalMode, once the settings panel is closed.
            Assert.True(WaitFor(() => Shows("objVerticalMode/imgPagePortraiteMode/The  [button]") && !Shows("canvasGroupEbookSetting"), 5), Screen());
            Assert.DoesNotContain("imgPageLandscapeMode01", Screen());
            Turn("objBtnNextScreen", "imgPagePortraiteMode/Look");
            Assert.True(WaitFor(() => Book(3).lastPage == 2));
            // In portrait, the turn sets lastPage to 2 without adding page 3 to readPages.
            Assert.DoesNotContain(3, Book(3).readPages);

            Assert.Equal("", Do("call EbookViewerScript.EnableEbookSetting true"));
            Assert.Contains("uiToggleTwoPage  [toggle on]", Screen());
            Assert.Equal("", Do("call EbookViewerScript.ClickToggleLandscapeMode true"));
            Assert.Equal("", Do("call EbookViewerScript.EnableEbookSetting false"));
            // Going back to landscape restores the two-page view with both pages of the current
            // spread.
            Assert.True(WaitFor(() => Shows("objHorizonMode/imgPageLandscapeMode01/Look  [button]") && Shows("imgPageLandscapeMode02/Rain  [button]"), 5), Screen());
            Assert.DoesNotContain("imgPagePortraiteMode", Screen());
            Assert.False(AppManager.Instance.bIsPortraitMode);

            Assert.Equal("", Do("call EbookViewerScript.ClickBackBtn"));
            Assert.Equal("", Do("tap Popup/BtnOne"));
            // BtnOne on the leave-confirm popup keeps the viewer open. Leave then confirms with
            // BtnTwo.
            Assert.Equal(eScreenType.EbookViewer, AppManager.Instance.curScreen);
            Leave();
        }

        [Fact]
        public void TeacherGetsTranslationScriptAndDrawingLayer()
        {
            Open(3, "teacher", "teach1234");
            // The teacher account gets the writing and book-script buttons, which kid2 never sees.
            Assert.Contains("EbookViewerScript/btnWriting", Screen());
            Assert.Equal("", Do("call EbookViewerScript.ClickWriting"));
            // Writing shows the drawing layer fully opaque within 2 s, and a second call removes
            // it.
            Assert.True(WaitFor(() => Shows("EbookViewerScript/drawTextureUI") && V.drawTextureUI.GetComponent<UnityEngine.UI.RawImage>().color.a == 1f, 2));
            Assert.Equal("", Do("call EbookViewerScript.ClickWriting"));
            Assert.DoesNotContain("drawTextureUI", Screen());

            Assert.Contains("EbookViewerScript/btnBookScript", Screen());
            Assert.Equal("", Do("call EbookViewerScript.ClickBookScript"));
            // The small popup shows the script as English lines, each followed by its Korean line,
            // with newlines printed as \n.
            Assert.Contains("popupBookScriptMin/textScript  \"Clouds bring the rain.\\n구름이 비를 데려와요.\\nThe sun comes out.\\n해가 나와요.\\n\"", Screen());
            Assert.Contains("popupBookScriptMin/textTitle  \"Rain and Sun\"", Screen());
            Assert.Equal("", Do("tap popupBookScriptMin/btnChangePopup"));
            Assert.DoesNotContain("popupBookScriptMin", Screen());
            // btnChangePopup swaps the small popup for the large one, which also holds the later
            // pages' lines, and back again.
            Assert.Contains("popupBookScriptMax/textScript  \"Clouds bring the rain.\\n구름이 비를 데려와요.\\nThe sun comes out.", Screen());
            Assert.Contains("식물은 빗물을 마셔요.", Screen());
            Assert.Equal("", Do("tap popupBookScriptMax/btnChangePopup"));
            Assert.Contains("popupBookScriptMin/textScript", Screen());
        }
    }
}
