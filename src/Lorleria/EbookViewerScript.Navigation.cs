/*
 * Drives page navigation, audio playback controls and page display for a partial MonoBehaviour
 * e-book viewer. Button handlers check the shared move locks (bIsLockMovePage,
 * bIsLocalLockMovePage, bIsWaitingResonse), turn a screen index (currentPageObjectIndex) into a
 * first page index by multiplying by pageCountOnScreen, and start coroutines. Those coroutines
 * wait until listPageData holds that page, then play audio and record progress. Two page objects,
 * firstPageObj and secondPageObj, take turns as the visible screen, selected by
 * bIsOnFirstBookPage. GetCurrentPageIndex must run before the page objects are shown, which
 * ShowFirstPage ensures by calling it first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Lorleria.Http;
using BestHTTP.SecureProtocol.Org.BouncyCastle.Asn1.X509;
using NAudio.Wave;


namespace Lorleria
{
    public partial class EbookViewerScript : MonoBehaviour
    {

        /// <summary>
        /// Rebuilds the translation popup text for the pages now on screen. It resets the scroll to
        /// the top and clears the text, then appends the translations of each matching page, one
        /// per line.
        /// </summary>
        public void RefleshTranslateData()
        {
            PopupBookScript popupMin = popupBookScriptMin.GetComponent<PopupBookScript>();
            popupMin.scrollRect.verticalNormalizedPosition = 1;
            popupMin.textScript.text = "";
            if (AppManager.Instance.bIsPortraitMode)
            {
                int indexPage01 = currentPageIndex;
                // Pages are matched by pageNumber, not by list position; FindIndex returns -1 when
                // a page has no translation entry, and that page is skipped.
                int indexTranslateData = _translateDao.pageList.FindIndex(p => p.pageNumber == indexPage01);
                if (indexTranslateData != -1)
                {
                    List<TranslateItemDao> listTranslate = _translateDao.pageList[indexTranslateData].translateList;
                    // Only lists with more than one item are appended, so a page whose list holds
                    // a single item adds nothing.
                    if (listTranslate.Count > 1)
                    {
                        foreach (var item in listTranslate)
                        {
                            popupMin.textScript.text += (item.translate + "\n");
                        }
                    }
                }
            }
            else
            {
                // Picks which pair of pages to show. If the current page is the last slot on its
                // screen, the pair is the previous page and this one; otherwise it is this page
                // and the next. With two pages per screen, index 5 gives pages 4 and 5, and index
                // 4 also gives pages 4 and 5. With one page per screen, x % 1 is 0, which equals 1
                // - 1, so this branch is taken for every page.
                if (currentPageIndex % pageCountOnScreen == pageCountOnScreen - 1)
                {
                    int indexPage01 = currentPageIndex - 1;
                    int indexTranslateData = _translateDao.pageList.FindIndex(p => p.pageNumber == indexPage01);
                    if (indexTranslateData != -1)
                    {
                        List<TranslateItemDao> listTranslate = _translateDao.pageList[indexTranslateData].translateList;
                        if (listTranslate.Count > 1)
                        {
                            foreach (var item in listTranslate)
                            {
                                popupMin.textScript.text += (item.translate + "\n");
                            }
                        }
                    }

                    int indexPage02 = currentPageIndex;
                    {
                        int indexTranslateData02 = _translateDao.pageList.FindIndex(p => p.pageNumber == indexPage02);
                        if (indexTranslateData02 != -1)
                        {
                            List<TranslateItemDao> listTranslate = _translateDao.pageList[indexTranslateData02].translateList;
                            if (listTranslate.Count > 1)
                            {
                                foreach (var item in listTranslate)
                                {
                                    popupMin.textScript.text += (item.translate + "\n");
                                }
                            }
                        }
                    }
                }
                else
                {

                    int indexPage01 = currentPageIndex;
                    int indexTranslateData01 = _translateDao.pageList.FindIndex(p => p.pageNumber == indexPage01);
                    if (indexTranslateData01 != -1)
                    {
                        List<TranslateItemDao> listTranslate = _translateDao.pageList[indexTranslateData01].translateList;
                        if (listTranslate.Count > 1)
                        {
                            foreach (var item in listTranslate)
                            {
                                popupMin.textScript.text += (item.translate + "\n");
                            }
                        }
                    }
                    int indexPage02 = currentPageIndex + 1;
                    {
                        int indexTranslateData02 = _translateDao.pageList.FindIndex(p => p.pageNumber == indexPage02);
                        if (indexTranslateData02 != -1)
                        {
                            List<TranslateItemDao> listTranslate = _translateDao.pageList[indexTranslateData02].translateList;
                            if (listTranslate.Count > 1)
                            {
                                foreach (var item in listTranslate)
                                {
                                    popupMin.textScript.text += (item.translate + "\n");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Caches the AudioSource and the speed label, wires the player buttons and sets which
        /// toolbar items are visible for the device type. Each call adds another set of listeners,
        /// so calling it twice would run every handler twice per click.
        /// </summary>
        void InitSoundController()
        {
            thisAudioSource = GetComponent<AudioSource>();
            // The speed label is expected to be the first child of the speed button.
            textSpeed = objBtnSpeed.transform.GetChild(0).GetComponent<TextMeshProUGUI>();

            // Both auto-play toggle buttons share ClickAutoPlay, which flips the state and swaps
            // which of the two is visible.
            objBtnToggleAutoPlayOn.GetComponent<Button>().onClick.AddListener(ClickAutoPlay);
            objBtnToggleAutoPlayOff.GetComponent<Button>().onClick.AddListener(ClickAutoPlay);
          
            objBtnPrevAudio.GetComponent<Button>().onClick.AddListener(ClickPrevAudio);
            objBtnNextAudio.GetComponent<Button>().onClick.AddListener(ClickNextAudio);

            // Play and pause share one handler, ClicPlayAudio, which decides between pausing and
            // playing from the live AudioSource state.
            objBtnPlay.GetComponent<Button>().onClick.AddListener(ClicPlayAudio);
            objBtnPause.GetComponent<Button>().onClick.AddListener(ClicPlayAudio);

            objBtnSpeed.GetComponent<Button>().onClick.AddListener(ClickAudioSpeed);
            objBtnNextScreen.GetComponent<Button>().onClick.AddListener(ClickForwardScreen);
            objBtnPrevScreen.GetComponent<Button>().onClick.AddListener(ClickBakcwardScreen);
            // The zoom button and its divider are hidden in all three branches. The screen-switch
            // button appears on phones and tablets, and the settings divider only on tablets.
            if (AppManager.Instance.bIsMobilePhone)
            {
                objBtnZoom.SetActive(false);
                objDividerZoom.SetActive(false);
                objBtnSwitchingScreen.SetActive(true);
                objDividerSetting.SetActive(false);
            }
            else if (AppManager.Instance.bIsMobileTablet)
            {
                objBtnZoom.SetActive(false);
                objDividerZoom.SetActive(false);
                objBtnSwitchingScreen.SetActive(true);
                objDividerSetting.SetActive(true);
            }
            else
            {
                objBtnZoom.SetActive(false);
                objDividerZoom.SetActive(false);
                objBtnSwitchingScreen.SetActive(false);
                objDividerSetting.SetActive(false);
            }
            // Initial state is "not playing, auto-play off", so only the play and auto-play-off
            // buttons are visible.
            objBtnPause.SetActive(false);
            objBtnToggleAutoPlayOn.SetActive(false);
        }

        /// <summary>
        /// Handles back navigation. While the book is open it asks for confirmation first;
        /// otherwise it hands over to the app's generic back handling.
        /// </summary>
        public void ClickBackBtn()
        {
            if (objEbook.activeSelf)
            {
                PopupManager.Instance.ShowPopup(this, ePopupType.MsgPopupTwoBtn, LocalizeData.GetString("popup_book_stop"), (sender, result) =>
                {
                    if (result == ePopupTypeResult.ButtonTwoClick)
                    {
                        // In portrait the viewer first switches to landscape and leaves the screen
                        // only after the orientation lock is released, so the previous screen is
                        // not opened mid-rotation.
                        if (AppManager.Instance.bIsPortraitMode)
                        {
                            SetLandscapeMode();
                            StartCoroutine(CoBackwardScreen());
                        }
                        else
                        {
                            AppManager.Instance.GoToPreScreen();
                            AppManager.Instance.ResetHistoryScreen();
                        }
                    }
                });
            }
            else
            {
                AppManager.Instance.EventBackButton();
                AppManager.Instance.ResetHistoryScreen();
            }
        }

        /// <summary>
        /// Polls once per frame until bIsLockOrientation is false, then goes back and clears the
        /// screen history.
        /// </summary>
        IEnumerator CoBackwardScreen()
        {
            while (bIsLockOrientation)
                yield return null;
            AppManager.Instance.GoToPreScreen();
            AppManager.Instance.ResetHistoryScreen();
        }

        /// <summary>
        /// Moves one screen back. The click sound plays before the guards, so a blocked press still
        /// gives audio feedback.
        /// </summary>
        public void ClickBakcwardScreen()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            Debug.Log($"ClickBakcwardScreen bIsLockMovePage " + bIsLockMovePage);
            if (bIsLockMovePage)
                return;
            if (bIsLocalLockMovePage)
                return;
            if (bIsWaitingResonse)
                return;
            // Screen 0 is the first screen, so there is nothing before it.
            if (currentPageObjectIndex <= 0)
                return;
            currentPageObjectIndex--;
            thisAudioSource.Stop();
            // Both move locks are set. CoLockMoveInput clears only bIsLocalLockMovePage, after
            // MAX_SWIPE_TIME.
            bIsLockMovePage = true;
            bIsLocalLockMovePage = true;
            // The string overloads are used on purpose: StopCoroutine(string) only stops
            // coroutines that were started by name. Restarting it makes the lock window count from
            // the latest move.
            StopCoroutine("CoLockMoveInput");
            StartCoroutine("CoLockMoveInput");
            // First page of the target screen, e.g. screen 3 with two pages per screen gives page
            // 6.
            int _pageIndex = currentPageObjectIndex * pageCountOnScreen;
            StartCoroutine(CoBackwardPage(_pageIndex));
            // savedPageIndex is kept only while book data is being cached; GetCurrentPageIndex
            // reads it back when the viewer reopens.
            if (bIsCashingBookData)
                savedPageIndex = _pageIndex;
            SetEnableProgressUnit(_pageIndex);
        }

        /// <summary>
        /// Moves one screen forward or, past the last page, offers the next step of the book flow
        /// instead of moving.
        /// </summary>
        public void ClickForwardScreen()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            Debug.Log($"ClickForwardScreen bIsLockMovePage {bIsLockMovePage}" +
                $" bIsLocalLockMovePage {bIsLocalLockMovePage}" +
                $" bIsWaitingResonse {bIsWaitingResonse}");
            if (bIsLockMovePage)
                return;
            if (bIsLocalLockMovePage)
                return;
            if (bIsWaitingResonse)
                return;

            int _currentPageObjectIndex = currentPageObjectIndex + 1;
            // True when the next screen would start beyond the last page. Example: 10 pages, two
            // per screen, on screen 4 the next screen starts at 5 * 2 = 10, which is more than 9,
            // so this branch runs.
            if (_currentPageObjectIndex * pageCountOnScreen > pageTotalCount - 1)
            {
                // Taken when the saved read-page list holds at least as many entries as the book
                // has pages.
                if (pageTotalCount <= listSavePageNo.Count)
                {
                    // Cancels any pending result popup so it cannot appear on top of the popup
                    // shown here.
                    bIsWaitingShowResultPopup = false;
                    StopCoroutine("CoShowResultPopup");
                    if (AppManager.Instance.selectedBookItemDao.status.Equals("4"))
                    {
                        PopupManager.Instance.ShowPopup(this, ePopupType.BookNextStepResult, null, (sender, result) =>
                        {
                            if (result == ePopupTypeResult.ButtonTwoClick)
                            {
                                if (AppManager.Instance.bIsPortraitMode)
                                    SetLandscapeMode();
                                // For status "4" the read-end request must finish before the
                                // result is requested; RequestBookResult runs in its completion
                                // callback.
                                RequestReadEnd(() =>
                                {
                                    RequestBookResult();
                                });
                            }
                        });
                    }
                    else
                    {
                        PopupManager.Instance.ShowPopup(this, ePopupType.BookNextStep, null, (sender, result) =>
                        {
                            if (result == ePopupTypeResult.ButtonTwoClick)
                            {
                                if (AppManager.Instance.bIsPortraitMode)
                                    SetLandscapeMode();
                                // The quiz and diagram flags are set from the status just before
                                // the screen changes, so BookQuizDiagram sees which mode to start.
                                AppManager.Instance.bIsPlayQuiz = AppManager.Instance.selectedBookItemDao.status.Equals("2");
                                AppManager.Instance.bIsPlayDiagram = AppManager.Instance.selectedBookItemDao.status.Equals("3");
                                AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                            }
                        });
                    }
                }
                else
                {
                    // When not every page has been read, only statuses "2" and "3" offer the next
                    // step; any other status does nothing.
                    if (AppManager.Instance.selectedBookItemDao.status.Equals("2") ||
                        AppManager.Instance.selectedBookItemDao.status.Equals("3"))
                    {
                        PopupManager.Instance.ShowPopup(this, ePopupType.BookNextStep, null, (sender, result) =>
                        {
                            if (result == ePopupTypeResult.ButtonTwoClick)
                            {
                                if (AppManager.Instance.bIsPortraitMode)
                                    SetLandscapeMode();
                                AppManager.Instance.bIsPlayQuiz = AppManager.Instance.selectedBookItemDao.status.Equals("2");
                                AppManager.Instance.bIsPlayDiagram = AppManager.Instance.selectedBookItemDao.status.Equals("3");
                                AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                            }
                        });
                    }
                }
                // Every end-of-book path returns here, so currentPageObjectIndex stays on the last
                // screen.
                return;
            }

            currentPageObjectIndex = _currentPageObjectIndex;
            thisAudioSource.Stop();
            bIsLockMovePage = true;
            bIsLocalLockMovePage = true;
            StopCoroutine("CoLockMoveInput");
            StartCoroutine("CoLockMoveInput");
            // Unlike the backward move, sentence text playback is stopped before going forward.
            StopSoundText();
            int _pageIndex = currentPageObjectIndex * pageCountOnScreen;
            StartCoroutine(CoForwardPage(_pageIndex));
            // Opens the top/down menu when the new screen starts on the last page, e.g. 9 pages,
            // two per screen, screen 4 starts at page 8 = 9 - 1.
            if (_pageIndex >= pageTotalCount - 1)
                ShowTopDownMenu(true);
            if (bIsCashingBookData)
                savedPageIndex = _pageIndex;
            SetEnableProgressUnit(_pageIndex);
        }

        /// <summary>
        /// Releases the short local lock after MAX_SWIPE_TIME, which limits how fast repeated
        /// swipes or clicks can move pages.
        /// </summary>
        IEnumerator CoLockMoveInput()
        {
            yield return new WaitForSeconds(MAX_SWIPE_TIME);
            bIsLocalLockMovePage = false;
        }

        /// <summary>
        /// Only plays the click sound.
        /// </summary>
        void ClickEbookSetting()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
        }

        /// <summary>
        /// Toggles the page zoom slider between shown and hidden.
        /// </summary>
        void ClickPageZoom()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            Debug.Log("ClickAudioSpeed");
            if (objPageZoomSlider.activeSelf == false)
                objPageZoomSlider.SetActive(true);
            else
                objPageZoomSlider.SetActive(false);
        }

        /// <summary>
        /// Toggles the playback speed options between shown and hidden.
        /// </summary>
        void ClickAudioSpeed()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            Debug.Log("ClickAudioSpeed");
            if (objToggleSpeed.activeSelf == false)
                objToggleSpeed.SetActive(true);
            else
                objToggleSpeed.SetActive(false);
        }

        /// <summary>
        /// Single handler for the play and pause buttons. It pauses if audio is playing, resumes if
        /// paused mid-clip, and otherwise starts from the beginning.
        /// </summary>
        void ClicPlayAudio()
        {
            Debug.Log("ClicPlayAudio ");
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            if (thisAudioSource.isPlaying)
            {
                thisAudioSource.Pause();
                // isPlaying is false right after Pause, so the buttons switch to the "paused"
                // look.
                PlayAudioObject(thisAudioSource.isPlaying);

            }
            else
            {
                // A time of 0 means the clip was stopped or never started, not paused.
                if (thisAudioSource.time <= 0)
                {
                    StartSoundText();
                    // On the last slot of a screen, audio is reloaded from the screen's first
                    // page. Example: two pages per screen and page 7 gives screen 3, so page 6 is
                    // loaded and the slider moves to 6. With one page per screen this condition
                    // holds for every page.
                    if (currentPageIndex % pageCountOnScreen == pageCountOnScreen - 1)
                    {
                        int _pageIndex = currentPageObjectIndex * pageCountOnScreen;
                        thisAudioSource.Stop();
                        StartAudioLoading(_pageIndex, eAudioLoading.ClickPlayAudio);
                        pageSlider.value = _pageIndex;
                    }
                    else
                    {
                        thisAudioSource.time = 0;
                        thisAudioSource.Play();
                        PlayAudioObject(thisAudioSource.isPlaying);
                    }
                }
                else
                {
                    thisAudioSource.Play();
                    PlayAudioObject(thisAudioSource.isPlaying);
                }
            }

        }

        /// <summary>
        /// Starts the current clip from the beginning, records progress for currentPageIndex and,
        /// in vertical layout, scrolls the page back to its first position before updating the play
        /// buttons.
        /// </summary>
        void ClickPlayAudioLoadDone()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            thisAudioSource.time = 0;
            thisAudioSource.Play();
            if (bIsCashingBookData)
                savedPageIndex = currentPageIndex;
            SetEnableProgressUnit(currentPageIndex);
            EbookPageObject curPageObj = GetCurrentPageObject();
            if (curPageObj.bIsVerticalMode)
                curPageObj.SetFirstPagePos();
            PlayAudioObject(thisAudioSource.isPlaying);
        }

        /// <summary>
        /// Skips to the next sentence through MoveToSentence(true).
        /// </summary>
        void ClickNextAudio()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            MoveToSentence(true);
        }

        /// <summary>
        /// Skips to the previous sentence through MoveToSentence(false).
        /// </summary>
        void ClickPrevAudio()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            MoveToSentence(false);
        }

        /// <summary>
        /// Flips auto-play, shows the matching toggle and stores the choice in PlayerPrefs as 1 or
        /// 0 under "bIsAutoPlay". The log line reads clip.length, so thisAudioSource.clip must be
        /// assigned before this runs.
        /// </summary>
        void ClickAutoPlay()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            Debug.Log("ClickAutoPlay length " + thisAudioSource.clip.length);
            bIsAutoPlay = !bIsAutoPlay;
            objBtnToggleAutoPlayOn.SetActive(bIsAutoPlay);
            objBtnToggleAutoPlayOff.SetActive(!bIsAutoPlay);
            PlayerPrefs.SetInt("bIsAutoPlay", bIsAutoPlay ? 1 : 0);
            if (bIsAutoPlay)
            {
                Debug.Log("ClickAutoPlay isPlaying " + thisAudioSource.isPlaying);
                Debug.Log("ClickAutoPlay time " + thisAudioSource.time);
                // Only acts when audio is idle at its start; paused or playing audio is left
                // alone.
                if (thisAudioSource.isPlaying == false && thisAudioSource.time <= 0)
                {
                    // Advances only from the last slot of a screen and only when another screen
                    // exists. The portrait and landscape branches do the same steps. No move lock
                    // is set here, unlike the manual navigation handlers.
                    if (currentPageIndex % pageCountOnScreen == pageCountOnScreen - 1)
                    {
                        if (AppManager.Instance.bIsPortraitMode)
                        {
                            if (currentPageObjectIndex < pageObjectTotalCount - 1)
                            {
                                currentPageObjectIndex++;

                                thisAudioSource.Stop();
                                int _pageIndex = currentPageObjectIndex * pageCountOnScreen;
                                StartCoroutine(CoForwardPage(_pageIndex));
                                if (bIsCashingBookData)
                                    savedPageIndex = _pageIndex;
                                SetEnableProgressUnit(_pageIndex);
                            }
                        }
                        else
                        {
                            if (currentPageObjectIndex < pageObjectTotalCount - 1)
                            {
                                currentPageObjectIndex++;

                                thisAudioSource.Stop();
                                int _pageIndex = currentPageObjectIndex * pageCountOnScreen;
                                StartCoroutine(CoForwardPage(_pageIndex));
                                if (bIsCashingBookData)
                                    savedPageIndex = _pageIndex;
                                SetEnableProgressUnit(_pageIndex);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets currentPageIndex and currentPageObjectIndex from bookReadInfo.status. The default
        /// start is page 1 when there is one page per screen and bIsFirstOpenSkipFirstPage is set;
        /// otherwise it is page 0.
        /// </summary>
        void GetCurrentPageIndex()
        {
            Debug.Log("GetCurrentPageIndex bIsCashingBookData " + bIsCashingBookData);
            if (bookReadInfo != null && bookReadInfo.status == "0")
            {
                if (pageCountOnScreen == 1)
                {
                    if (bIsFirstOpenSkipFirstPage)
                    {
                        currentPageIndex = 1;
                        currentPageObjectIndex = 1;
                    }
                    else
                    {
                        currentPageIndex = 0;
                        currentPageObjectIndex = 0;
                    }
                }
                else
                {
                    currentPageIndex = 0;
                    currentPageObjectIndex = 0;
                }
            }
            else if (bookReadInfo != null && bookReadInfo.status == "1")
            {
                // A negative lastPage means no resume point, so the default start is used.
                // Otherwise the screen index is lastPage / pageCountOnScreen with integer
                // division, e.g. lastPage 7 with two pages per screen gives screen 3.
                if (bookReadInfo.lastPage >= 0)
                {
                    currentPageIndex = bookReadInfo.lastPage;
                    currentPageObjectIndex = currentPageIndex / pageCountOnScreen;
                }
                else
                {
                    if (pageCountOnScreen == 1)
                    {
                        if (bIsFirstOpenSkipFirstPage)
                        {
                            currentPageIndex = 1;
                            currentPageObjectIndex = 1;
                        }
                        else
                        {
                            currentPageIndex = 0;
                            currentPageObjectIndex = 0;
                        }
                    }
                    else
                    {
                        currentPageIndex = 0;
                        currentPageObjectIndex = 0;
                    }
                }
            }
            else if (bookReadInfo != null && bookReadInfo.status == "2")
            {
                if (AppManager.Instance.bFromQuiz || AppManager.Instance.bFromBookReport) //퀴즈에서 돌아오면 처음부터 읽기 시작.
                { 
                    if (pageCountOnScreen == 1)
                    {
                        if (bIsFirstOpenSkipFirstPage)
                        {
                            currentPageIndex = 1;
                            currentPageObjectIndex = 1;
                        }
                        else
                        {
                            currentPageIndex = 0;
                            currentPageObjectIndex = 0;
                        }
                    }
                    else
                    {
                        currentPageIndex = 0;
                        currentPageObjectIndex = 0;
                    }
                }
                else
                {
                    // Same resume rule as status "1" when not coming back from a quiz or a book
                    // report.
                    if (bookReadInfo.lastPage >= 0)
                    {
                        currentPageIndex = bookReadInfo.lastPage;
                        currentPageObjectIndex = currentPageIndex / pageCountOnScreen;
                    }
                    else
                    {
                        if (pageCountOnScreen == 1)
                        {
                            if (bIsFirstOpenSkipFirstPage)
                            {
                                currentPageIndex = 1;
                                currentPageObjectIndex = 1;
                            }
                            else
                            {
                                currentPageIndex = 0;
                                currentPageObjectIndex = 0;
                            }
                        }
                        else
                        {
                            currentPageIndex = 0;
                            currentPageObjectIndex = 0;
                        }
                    }
                }
            }
            else
            {
                // A null bookReadInfo or any other status reaches this branch. Without caching,
                // both indices keep their previous values.
                if (bIsCashingBookData)
                {
                    Debug.Log("GetCurrentPageIndex bIsCashingBookData savedPageIndex " + savedPageIndex);
                    Debug.Log("GetCurrentPageIndex bIsCashingBookData bIsFirstOpenSkipFirstPage " + bIsFirstOpenSkipFirstPage);
                    // -1 marks "no saved page yet". The default start is computed and stored so
                    // the next open resumes from it.
                    if (savedPageIndex == -1)
                    {
                        if (pageCountOnScreen == 1)
                        {
                            if (bIsFirstOpenSkipFirstPage)
                            {
                                currentPageIndex = 1;
                                currentPageObjectIndex = 1;
                            }
                            else
                            {
                                currentPageIndex = 0;
                                currentPageObjectIndex = 0;
                            }
                        }
                        else
                        {
                            currentPageIndex = 0;
                            currentPageObjectIndex = 0;
                        }
                        savedPageIndex = currentPageIndex;
                    }
                    currentPageIndex = savedPageIndex;
                    currentPageObjectIndex = currentPageIndex / pageCountOnScreen;
                }
            }
        }

        /// <summary>
        /// Shows the opening screen. It sets the start page and slider range, activates only the
        /// page object for the current screen, restores read progress and asks for the first pages
        /// to be fetched.
        /// </summary>
        void ShowFirstPage()
        {
            Debug.Log("ShowFirstPage");
            GetCurrentPageIndex();
            pageSlider.wholeNumbers = true;
            // Slider values are page indices, so the maximum is pageTotalCount - 1, and the label
            // shows it as "/9" for a 10-page book.
            pageSlider.maxValue = (float)(pageTotalCount - 1);
            pageSlider.value = currentPageIndex;
            textSliderTotalPage.text = $"/{pageSlider.maxValue.ToString()}";
            // Both page objects are hidden first, so only the one returned below is visible.
            firstPageObj.thisUIView.SetActive(false);
            secondPageObj.thisUIView.SetActive(false);
            EbookPageObject curPageObj = GetCurrentPageObject(currentPageObjectIndex);
            curPageObj.thisUIView.SetActive(true);

            // bookReadInfo is dereferenced here without a null check, so it must be set before
            // this runs, although GetCurrentPageIndex itself accepts null.
            if (bookReadInfo.readPageList != null && bookReadInfo.readPageList.Count != 0)
            {
                for (int i = 0; i < bookReadInfo.readPageList.Count; i++)
                {
                    SavePageDataInfo savePage = new SavePageDataInfo(bookReadInfo.readPageList[i]);
                    listSavePageNo.Add(savePage);
                    SetEnableProgressUnit(savePage.pageNo);
                }
            }
            else
            {
                SetEnableProgressUnit(currentPageIndex);
            }
            Debug.Log("ShowFirstPage bIsCashingBookData " + bIsCashingBookData);
            if (bIsCashingBookData == false)
            {
                // Requests the current page together with its partner on the same screen. For the
                // first slot the partner is the next page, sent as -1 when it is outside
                // listPageProgressUnit. For the last slot the partner is the previous page. With
                // one page per screen the first condition always holds.
                if (currentPageIndex % pageCountOnScreen == 0)
                {
                    int _nextPageIndex = currentPageIndex + 1;
                    RequestReadPage(currentPageIndex, _nextPageIndex < listPageProgressUnit.Count ? _nextPageIndex : -1);
                }
                else if (currentPageIndex % pageCountOnScreen == pageCountOnScreen - 1)
                {
                    RequestReadPage(currentPageIndex, currentPageIndex - 1);
                }
            }
            bIsStartEbookViewer = true;
        }

        /// <summary>
        /// Starts the current clip only when nothing is playing, so repeated calls do not restart
        /// it. The log line reads clip.name, so a clip must be assigned.
        /// </summary>
        void PlayAudioCurrentPage()
        {
            Debug.Log("PlayAudioCurrentPage");

            if (thisAudioSource.isPlaying == false)
            {
                Debug.Log("PlayAudioCurrentPage " + thisAudioSource.clip.name);
                thisAudioSource.Play();
                PlayAudioObject(true);
            }
        }

        /// <summary>
        /// Moves the slider and stops audio at once, then waits frame by frame until listPageData
        /// has an entry for the target page before playing it. If that page never arrives, the
        /// coroutine keeps waiting.
        /// </summary>
        IEnumerator CoForwardPage(int _currentPageIndex)
        {
            // Stops the end-of-audio check so the previous page's clip ending cannot trigger a
            // move after the page has changed.
            if (coroutineCheckEndAudio != null)
                StopCoroutine(coroutineCheckEndAudio);
            Debug.Log("CoForwardPage");

            pageSlider.value = _currentPageIndex;
            thisAudioSource.Stop();

            while (listPageData.Any(page => page.pageIndex == _currentPageIndex) == false)
            {
                yield return null;
            }
            // Unlike CoBackwardPage, it does not call PlayAudioObject here.
            thisAudioSource.Play();
            if (bIsCashingBookData)
                savedPageIndex = _currentPageIndex;
            SetEnableProgressUnit(_currentPageIndex);
        }

        /// <summary>
        /// Same wait-then-play sequence as CoForwardPage, and it also switches the player buttons
        /// to the "playing" look.
        /// </summary>
        IEnumerator CoBackwardPage(int _currentPageIndex)
        {
            if (coroutineCheckEndAudio != null)
                StopCoroutine(coroutineCheckEndAudio);

            pageSlider.value = _currentPageIndex;
            thisAudioSource.Stop();

            while (listPageData.Any(page => page.pageIndex == _currentPageIndex) == false)
            {
                yield return null;
            }
            thisAudioSource.Play();
            PlayAudioObject(true);
            if (bIsCashingBookData)
                savedPageIndex = _currentPageIndex;
            SetEnableProgressUnit(_currentPageIndex);
        }

        /// <summary>
        /// Flips bIsOnFirstBookPage and returns the page object that was not visible, loading its
        /// images if it last showed a different screen. The two objects alternate, so the outgoing
        /// screen stays intact while the incoming one loads.
        /// </summary>
        public EbookPageObject GetNextPageObject(int _currentPageObjectIndex)
        {
            Debug.Log("GetNextPageObject _currentPageObjectIndex " + _currentPageObjectIndex);
            EbookPageObject curPageObj;
            if (bIsOnFirstBookPage == true)
            {
                curPageObj = secondPageObj;
                bIsOnFirstBookPage = false;
            }
            else
            {
                curPageObj = firstPageObj;
                bIsOnFirstBookPage = true;
            }
            Debug.Log("GetNextPageObject pageCountOnScreen " + pageCountOnScreen);
            Debug.Log("GetNextPageObject curPageObj.indexPage " + curPageObj.indexPage);
            Debug.Log("GetNextPageObject _currentPageObjectIndex " + _currentPageObjectIndex);
            // indexPage caches which screen the object holds; when it already matches, nothing is
            // reloaded. For any pageCountOnScreen other than 1 or 2, only indexPage is updated.
            if (curPageObj.indexPage != _currentPageObjectIndex)
            {
                curPageObj.indexPage = _currentPageObjectIndex;
                if (pageCountOnScreen == 1)
                {
                    int pageIdx01 = _currentPageObjectIndex;
                    if (pageIdx01 < pageTotalCount)
                    {
                        StartImage01Loading(curPageObj, pageIdx01);
                    }
                    else
                    {
                        curPageObj.imgPage01.enabled = false;
                    }
                }
                else if (pageCountOnScreen == 2)
                {
                    // Two pages per screen means screen n shows pages 2n and 2n + 1, e.g. screen 3
                    // shows pages 6 and 7.
                    int pageIdx01 = _currentPageObjectIndex * 2;
                    Debug.Log("GetNextPageObject pageIdx01 " + pageIdx01);
                    if (pageIdx01 < this.pageTotalCount)
                    {
                        StartImage01Loading(curPageObj, pageIdx01);
                    }
                    else
                    {
                        curPageObj.imgPage01.enabled = false;
                        if (curPageObj.bIsMobile == false)
                            curPageObj.imgVerticalPage01.enabled = false;
                    }

                    int pageIdx02 = _currentPageObjectIndex * 2 + 1;
                    Debug.Log("GetNextPageObject pageIdx02 " + pageIdx02);
                    if (pageIdx02 < pageTotalCount)
                    {
                        curPageObj.imgPage02.preserveAspect = true;
                        StartImage02Loading(curPageObj, pageIdx02);

                    }
                    else
                    {
                        // When the right-hand page does not exist (e.g. page 7 of a 7-page book),
                        // the right image shows emptySprite without aspect preservation, so the
                        // spread keeps its shape.
                        curPageObj.imgPage02.preserveAspect = false;
                        curPageObj.imgPage02.enabled = true;
                        curPageObj.imgPage02.overrideSprite = curPageObj.emptySprite;
                        if (curPageObj.imgPage02.transform.childCount != 0)
                        {
                            for (int i = 0; i < curPageObj.imgPage02.transform.childCount; i++)
                            {
                                // Child RawImage components are removed at once with
                                // DestroyImmediate. The child objects are then queued with
                                // Destroy, which Unity completes at the end of the frame, walking
                                // from the last child down.
                                if (curPageObj.imgPage02.transform.GetChild(i).GetComponent<RawImage>() != null)
                                    DestroyImmediate(curPageObj.imgPage02.transform.GetChild(i).GetComponent<RawImage>(), true);
                            }
                            for (int i = curPageObj.imgPage02.transform.childCount - 1; i >= 0; --i)
                            {
                                Destroy(curPageObj.imgPage02.transform.GetChild(i).gameObject);
                            }
                        }
                        if (curPageObj.bIsMobile == false)
                            curPageObj.imgVerticalPage02.enabled = false;
                    }
                }
            }
            return curPageObj;
        }

        /// <summary>
        /// Returns the page object that is visible now, without flipping, and loads the images for
        /// the given screen if that object held another one. In two-page mode it also activates the
        /// object. A missing right page gets emptySprite, but child objects are not cleared as in
        /// GetNextPageObject.
        /// </summary>
        public EbookPageObject GetCurrentPageObject(int _currentPageObjectIndex)
        {
            Debug.Log("GetCurrentPageObject _currentPageObjectIndex " + _currentPageObjectIndex);
            EbookPageObject curPageObj;
            if (bIsOnFirstBookPage == true)
            {
                curPageObj = firstPageObj;
            }
            else
            {
                curPageObj = secondPageObj;

            }

            if (curPageObj.indexPage != _currentPageObjectIndex)
            {
                curPageObj.indexPage = _currentPageObjectIndex;
                if (pageCountOnScreen == 1)
                {
                    int pageIdx01 = _currentPageObjectIndex;
                    if (pageIdx01 < pageTotalCount)
                    {
                        StartImage01Loading(curPageObj, pageIdx01);
                    }
                    else
                    {
                        curPageObj.imgPage01.enabled = false;
                    }
                }
                else if (pageCountOnScreen == 2)
                {
                    curPageObj.gameObject.SetActive(true);
                    int pageIdx01 = _currentPageObjectIndex * pageCountOnScreen;
                    if (pageIdx01 < pageTotalCount)
                    {
                        StartImage01Loading(curPageObj, pageIdx01);
                    }
                    else
                    {
                        curPageObj.imgPage01.enabled = false;
                        if (curPageObj.bIsMobile == false)
                            curPageObj.imgVerticalPage01.enabled = false;
                    }


                    int pageIdx02 = _currentPageObjectIndex * pageCountOnScreen + 1;
                    if (pageIdx02 < pageTotalCount)
                    {
                        curPageObj.imgPage02.preserveAspect = true;
                        StartImage02Loading(curPageObj, pageIdx02);
                    }
                    else
                    {
                        curPageObj.imgPage02.preserveAspect = false;
                        curPageObj.imgPage02.enabled = true;
                        curPageObj.imgPage02.overrideSprite = curPageObj.emptySprite;
                        if (curPageObj.bIsMobile == false)
                            curPageObj.imgVerticalPage02.enabled = false;
                    }
                }
            }
            return curPageObj;
        }

        /// <summary>
        /// Returns the visible page object only; it never loads images.
        /// </summary>
        public EbookPageObject GetCurrentPageObject()
        {
            Debug.Log("GetCurrentPageObject bIsOnFirstBookPage " + bIsOnFirstBookPage);
            EbookPageObject curPageObj;
            if (bIsOnFirstBookPage == true)
            {
                curPageObj = firstPageObj;
            }
            else
            {
                curPageObj = secondPageObj;
            }
            return curPageObj;
        }


        /// <summary>
        /// Runs when the page slider is grabbed. It keeps the current page so SliderDeselect can
        /// pass it on, and shows the page info popup. "N0" formats the number with group separators
        /// and no decimals, e.g. 1,234.
        /// </summary>
        public void SliderSelected()
        {
            bIsSliderSelect = true;
            tempPageIndex = currentPageIndex;
            if (bIsSliderSelect)
                objPopupSliderInfo.SetActive(true);
            else
                objPopupSliderInfo.SetActive(false);
            textSliderCurrentPage.text = currentPageIndex.ToString("N0");
        }

        /// <summary>
        /// Runs when the slider is released. It hands the chosen slider value and the page held
        /// since SliderSelected to SetPageSliderValue, then hides the info popup.
        /// </summary>
        public void SliderDeselect()
        {
            bIsSliderSelect = false;
            SetPageSliderValue((int)pageSlider.value, tempPageIndex);

            if (bIsSliderSelect)
                objPopupSliderInfo.SetActive(true);
            else
                objPopupSliderInfo.SetActive(false);
        }
    }
}
