/*
 * Drives the e-book viewer's loading progress, the switch between portrait (one page per screen)
 * and landscape (two pages per screen), the end-of-book flow and the window of cached page data.
 * An orientation change pauses audio, sets bIsLockOrientation, reconfigures layout and page
 * counts, then runs CoChangeOrientation, which re-requests the current pages, resizes the progress
 * bar, resumes audio and clears the lock. Once every page is saved, CheckBookEnd marks the book
 * read and CoShowResultPopup offers the next step; RequestBookResult fills the result frame and
 * wires its buttons, one of which restarts the book through RequestBookRestart. CashingData trims
 * listPageData to a window around the current page and hands loading to CoCashingPageDatas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lean.Touch;
using System;
using QuokkaIndieStudio.DrawingUITexture;
using Lorleria.Http;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Networking;

using QuokkaIndieStudio.DrawingUITexture.GPU;
using Lorleria.Http.test;
using Lorleria.Main;
using Lorleria.QuizDiagram;
using LoopScrollRect;
using TMPro;
using UnityEngine.Events;
using DG.Tweening;
using NAudio.Wave;
using Lorleria;
using Screen = UnityEngine.Device.Screen;
using Random = System.Random;
using Vector2 = UnityEngine.Vector2;

namespace Lorleria
{
    public partial class EbookViewerScript : MonoBehaviour
    {
        /// <summary>
        /// Pointer handler for the next-page guide button; it is ignored until bIsCompletedData is
        /// true, so the guide cannot appear while book data is still loading.
        /// </summary>
        public void OnPointEnableNextBtn(bool _bIsShow)
        {
            if (bIsCompletedData == false)
                return;
            
            objGuideNextBtn.SetActive(_bIsShow);
        }
        
        /// <summary>
        /// Same guard as the next-button handler: nothing is shown or hidden before
        /// bIsCompletedData is set.
        /// </summary>
        public void OnPointEnablePrevBtn(bool _bIsShow)
        {
            if (bIsCompletedData == false)
                return;
            
            objGuidePrevBtn.SetActive(_bIsShow);
        }
        
        /// <summary>
        /// Unlike the two button handlers, this routes through ShowGuideTopDownMenu rather than
        /// toggling an object directly, still only after the data is complete.
        /// </summary>
        public void OnPointEnableMenuBtn(bool _bIsShow)
        {
            if (bIsCompletedData == false)
                return;

            ShowGuideTopDownMenu(_bIsShow);
        }

        /// <summary>
        /// Resets all three load counters and the progress UI for a new load of _totalCnt objects;
        /// the Add*Cnt methods below then advance the shared counter that drives the slider.
        /// </summary>
        private void InitLoadInfo(int _totalCnt)
        {
            totalCntLoadObject = _totalCnt;
            currentCntLoadObject = 0;
            currentCntLoadImageObject = 0;
            currentCntLoadAudioObject = 0;

            textLoadingState.text = "Book Loading";
            textLoadingCurrent.text = currentCntLoadObject.ToString();
            textLoadingTotal.text = string.Format("/{0}", totalCntLoadObject.ToString());
            sliderLoadingProcessBar.wholeNumbers = true;
            sliderLoadingProcessBar.value = 0;
            sliderLoadingProcessBar.minValue = 0;
            // The slider range is twice the object count because each object is counted once for
            // its image and once for its audio; with 12 objects the bar runs 0 to 24 and is full
            // only after both passes have counted every object.
            sliderLoadingProcessBar.maxValue = totalCntLoadObject * 2; // Audio 2가추가됨.

            // Any running guide-menu coroutine is stopped and both guide views are hidden so the
            // guide cannot pop up over the loading screen.
            if (coShowGuideMenuOnOff != null)
            {
                StopCoroutine(coShowGuideMenuOnOff);
            }
            
            if (uiViewGuideMenuShow != null && uiViewGuideMenuShow.gameObject.activeSelf)
                uiViewGuideMenuShow.SetActive(false);
                            
            if (uiViewGuideMenuClose != null && uiViewGuideMenuClose.gameObject.activeSelf)
                uiViewGuideMenuClose.SetActive(false);                
        }
        
        
        /// <summary>
        /// Switches the label to the audio phase and shows the audio-only counter, which restarts
        /// the visible number while the slider keeps its overall position.
        /// </summary>
        void ChangeLoadAudio()
        {
            textLoadingState.text = "Book Audio Loading..";
            textLoadingCurrent.text = currentCntLoadAudioObject.ToString();
        }
        
        void ChangeLoadImage()
        {
            textLoadingState.text = "Book Image Loading..";
            textLoadingCurrent.text = currentCntLoadImageObject.ToString();
        }

        /// <summary>
        /// The combined counter moves the slider, while the text shows only the image count; for
        /// example after 12 images and 3 audios the slider reads 15 and the text reads 3 during the
        /// audio phase.
        /// </summary>
        void AddLoadImageObjectCnt()
        {
            currentCntLoadObject++;
            currentCntLoadImageObject++;
            
            sliderLoadingProcessBar.value = currentCntLoadObject;
            textLoadingCurrent.text = currentCntLoadImageObject.ToString();
        }
        
        void AddLoadAudioObjectCnt()
        {
            currentCntLoadObject++;
            currentCntLoadAudioObject++;
            
            sliderLoadingProcessBar.value = currentCntLoadObject;
            textLoadingCurrent.text = currentCntLoadAudioObject.ToString();
        }
        
        /// <summary>
        /// Advances only the combined counter, and the text shows that combined value rather than a
        /// per-kind count.
        /// </summary>
        void AddLoadObjectCnt()
        {
            currentCntLoadObject++;
            
            sliderLoadingProcessBar.value = currentCntLoadObject;
            textLoadingCurrent.text = currentCntLoadObject.ToString();
        }


        /// <summary>
        /// Switches to the two-page landscape layout. Audio that was playing is paused and
        /// remembered in bIsPlayAudio so CoChangeOrientation can resume it; bIsLockOrientation
        /// stays true until that coroutine finishes.
        /// </summary>
        public void SetLandscapeMode()
        {
            AppManager.Instance.EnableSpinnerUI(true);
            
            bIsPlayAudio = thisAudioSource.isPlaying;
            if (bIsPlayAudio)
            {
                thisAudioSource.Pause();
                PlayAudioObject(false);
                StopSoundText();
            }
            

            bIsLockOrientation = true;
            // Landscape uses a shorter swipe threshold (0.115) than portrait (0.23), and a 112
            // high bottom menu instead of 284.
            MIN_SWIPE_DISTANCE = 0.115f;
            var sizeDelta = rectTfBottomMenu.sizeDelta;
            sizeDelta.y = 112;
            rectTfBottomMenu.sizeDelta = sizeDelta;
            
            // The navigation bar moves to the landscape container and its width is restored to
            // originNaviBarWidth.
            tfNavi.SetParent(tfContainerNaviLandscape);
            Vector2 old = tfNavi.GetComponent<RectTransform>().sizeDelta;
            old.x = originNaviBarWidth;
            tfNavi.GetComponent<RectTransform>().sizeDelta = old;
            
            // The orientation is forced and every autorotation direction is turned off, so the
            // device stays in this orientation until the other Set*Mode method is called.
            UnityEngine.Screen.orientation = ScreenOrientation.LandscapeLeft;
            UnityEngine.Screen.autorotateToPortrait = false;
            UnityEngine.Screen.autorotateToPortraitUpsideDown = false;
            
            UnityEngine.Screen.autorotateToLandscapeLeft = false;
            UnityEngine.Screen.autorotateToLandscapeRight = false;

            AppManager.Instance.SetLandscapeMode();
            ShowTopDownMenu(false);

            firstPageObj.SetMoblieLandscapeMode();
            secondPageObj.SetMoblieLandscapeMode();
            // Both page objects are reset to index -1 so neither keeps the page it showed before
            // the layout change.
            firstPageObj.indexPage = -1;
            secondPageObj.indexPage = -1;
            
            // 페이지별 세팅.
            pageCountOnScreen = 2;
            // Page objects hold two pages each, rounded up: 7 pages give 7 / 2 = 3, and the
            // remainder 1 adds one more, for 4 objects.
            pageObjectTotalCount = pageTotalCount / pageCountOnScreen;
            if(pageTotalCount%pageCountOnScreen != 0) {
                pageObjectTotalCount++;
            }
            // Page index 5 maps to object 5 / 2 = 2, the object showing pages 4 and 5.
            currentPageObjectIndex = currentPageIndex / pageCountOnScreen;

            // Stopping by name first ensures only one orientation coroutine runs if the mode is
            // switched again before the previous change finished.
            StopCoroutine(nameof(CoChangeOrientation));
            StartCoroutine(nameof(CoChangeOrientation));
        }

        /// <summary>
        /// Portrait counterpart of SetLandscapeMode: one page per screen, a larger bottom menu and
        /// the wider swipe threshold.
        /// </summary>
        public void SetPortraitMode()
        {
            AppManager.Instance.EnableSpinnerUI(true);
            
            bIsPlayAudio = thisAudioSource.isPlaying;
            if (bIsPlayAudio)
            {
                thisAudioSource.Pause();
                PlayAudioObject(false);
                StopSoundText();
            }
            thisAudioSource.Pause();
            PlayAudioObject(false);
            
            bIsLockOrientation = true;
            MIN_SWIPE_DISTANCE = 0.23f;
            var sizeDelta = rectTfBottomMenu.sizeDelta;
            sizeDelta.y = 284;
            rectTfBottomMenu.sizeDelta = sizeDelta;
            
            UnityEngine.Screen.orientation = ScreenOrientation.Portrait;
            UnityEngine.Screen.autorotateToPortrait = false;
            UnityEngine.Screen.autorotateToPortraitUpsideDown = false;
            
            UnityEngine.Screen.autorotateToLandscapeLeft = false;
            UnityEngine.Screen.autorotateToLandscapeRight = false;
            
            AppManager.Instance.SetPortraitMode();
            ShowTopDownMenu(false);

            // The navigation bar is moved to the portrait container only on phones and tablets; on
            // other devices it stays where it is.
            if (AppManager.Instance.bIsMobilePhone || AppManager.Instance.bIsMobileTablet)
            {
                tfNavi.SetParent(tfContainerNaviPortrait);
            }

            firstPageObj.SetMobliePortraitMode();
            secondPageObj.SetMobliePortraitMode();

            firstPageObj.indexPage = -1;
            secondPageObj.indexPage = -1;
            
            // 페이지별 세팅.
            pageCountOnScreen = 1;
            // With one page per object the object count equals pageTotalCount and the object index
            // equals the page index.
            pageObjectTotalCount = pageTotalCount / pageCountOnScreen;
            currentPageObjectIndex = currentPageIndex / pageCountOnScreen;

            StopCoroutine(nameof(CoChangeOrientation));
            StartCoroutine(nameof(CoChangeOrientation));
        }
        
        /// <summary>
        /// Runs after either Set*Mode method. It reloads the visible pages, rebuilds the page
        /// progress bar for the new width, refreshes script popups, then clears the orientation
        /// lock and resumes audio.
        /// </summary>
        IEnumerator CoChangeOrientation()
        {
            Debug.Log(string.Format("CoChangeOrientation rectTfSoundController {0} Screen.height {1}", rectTfSoundController.rect.width, rectTfSoundController.rect.height));
            Debug.Log("AppManager.Instance.bIsPortraitMode " + AppManager.Instance.bIsPortraitMode);
            // If the screen dimension matching the new mode does not yet equal
            // AppManager.originWidth, one frame is waited so the resize can apply; this is a
            // single wait, not a loop.
            if (AppManager.Instance.bIsPortraitMode)
            {
                if (AppManager.Instance.originWidth != UnityEngine.Screen.height)
                {
                    yield return new WaitForEndOfFrame();    
                }
            }
            else
            {
                if (AppManager.Instance.originWidth != UnityEngine.Screen.width)
                {
                    yield return new WaitForEndOfFrame();    
                }
            }

            GetCurrentPageObject(currentPageObjectIndex);

            // The call receives currentPageIndex + 1, replaced by -1 when it is past the end of
            // listPageProgressUnit, and currentPageIndex - 1, which is -1 on the first page.
            int idxPrev = currentPageIndex + 1;
            int idxNext = currentPageIndex - 1;
            RequestReadPage(currentPageIndex, idxPrev < listPageProgressUnit.Count ? idxPrev : -1, idxNext);
            
            // Half a second later the guide menu and its views are hidden and the top and bottom
            // menus shown again.
            yield return new WaitForSeconds(0.5f);
            EnableGuideMenu(false);
            uiViewGuideMenuClose.SetActive(false);
            uiViewGuideMenuShow.SetActive(false);

            ShowTopDownMenu(true);

            // Waiting a frame lets the shown menus lay out so the slider's rect width is current
            // before it is measured.
            yield return new WaitForEndOfFrame();
            
            var _width = pageSlider.GetComponent<RectTransform>().rect.width; // 위에 만든 슬라이더의 가로 길이
            Debug.Log("pageSlider _width " + _width);

            // Units are spaced over the gaps between pages: a 900 wide slider with 10 pages gives
            // 900 / 9 = 100 per unit.
            var _unitLength = _width / (pageTotalCount - 1); // 페이지의 갯수로 나누어 줌
            Debug.Log("_unitLength " + _unitLength);
 
            var _imageCount = pageTotalCount; // 페이지 갯수
            var _height = listPageProgressUnit[0].GetComponent<RectTransform>().rect.height; // 페이지 갯수 만큼 만들어진 페이지 프로그레스의 이미지의 높이

            // The navigation bar is hidden while the widths change and shown again afterwards, so
            // the layout is recalculated when it is reactivated.
            tfNavi.gameObject.SetActive(false);
            int fIdx = 0;
            
            foreach (var v in listPageProgressUnit)
            {
                // The first unit gets width 0 so it sits at the slider's start, and each later
                // unit takes one step; with 10 pages that is 0 followed by nine units of 100.
                v.GetComponent<LayoutElement>().minWidth = fIdx == 0 ? 0 : _unitLength;  // 새로만들어진 페이지 프로그레스의 넓이
                fIdx++;
            }
            tfNavi.gameObject.SetActive(true);

            // Script popups are only resized and their translation refreshed when a book script
            // popup is in use.
            if (bIsBookScriptPopup)
            {
                popupBookScriptMax.GetComponent<PopupBookScript>().RefleshSize();
                popupBookScriptMin.GetComponent<PopupBookScript>().RefleshSize();
                RefleshTranslateData();
            }

            // The spinner stays up for one more second before the lock is cleared, so input that
            // checks bIsLockOrientation is held off until the layout has settled.
            yield return new WaitForSeconds(1.0f);
            AppManager.Instance.EnableSpinnerUI(false);
            
            // 변경 끝
            bIsLockOrientation = false;

            // Audio resumes only if it was playing when the mode change began; StartSoundText runs
            // either way.
            if (bIsPlayAudio)
            {
                thisAudioSource.Play();
                PlayAudioObject(true);
            }
            
            StartSoundText();
        }

        /// <summary>
        /// Stops all audio, posts the current book index to the result endpoint and, on success,
        /// replaces the viewer with the result frame and wires its buttons. bIsWaitingResonse is
        /// true while the request is open and is cleared by both callbacks.
        /// </summary>
        void RequestBookResult()
        {
            thisAudioSource.Stop();
            PlayAudioObject(false);
            AppManager.Instance.StopSound();
            
            bIsWaitingResonse = true;
            Debug.Log("<color=orange>RequestBookResult </color> ");
            RequestDao request = new RequestDao();
            request.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;

            request.book = new RequestBookDao(AppManager.Instance.selectedBookItemDao.idx);

            RequestManager.Instance.doPost(Constants.urlBookResult, request, (BestHTTP.HTTPResponse res, ResponseDao responseDao) =>
            {
                bIsWaitingResonse = false;
                var resultDao = responseDao.result;
                Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
                Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);

                // Only a successful result changes the UI; on failure the flag is the only state
                // reset.
                if (ResultDao.IsSucess(resultDao))
                {
                    AppManager.Instance.EnableSpinnerUI(false);

                    objEbook.SetActive(false);
                    objQuizDiagramBtn.gameObject.SetActive(false);
                    frameBookInfo.gameObject.SetActive(true);
                    textBookTitle.text = "";
                    AppManager.Instance.PlayEffectNoOneShot("sound_study_sfx_result");
                    objResult.SetActive(true);
                    
                    objResult.GetComponent<FrameResult>().SetData(responseDao.myhistory, responseDao.serieshistory);
                    // Page swiping is locked while the result frame is shown.
                    bIsLockSwape = true;
                    
                    AppManager.Instance.StopSound();
                    
                    // bookData is a local snapshot captured by the like button's closure, so
                    // repeated taps toggle and update this copy rather than the selected book
                    // item.
                    var bookData = new BookItemDao();
                    bookData.idx = AppManager.Instance.selectedBookItemDao.idx;
                    bookData.isbn = AppManager.Instance.selectedBookItemDao.isbn;
                    bookData.likeCount = responseDao.book.likeCount;
                    bookData.like = responseDao.book.like;
                    // 라이크 설정
                    objResult.GetComponent<FrameResult>().textLikeCnt.text = bookData.likeCount.ToString();
                    // The like icon is red when like is 1 and grey otherwise; the same colour rule
                    // is repeated in each like update below.
                    objResult.GetComponent<FrameResult>().imgLike.color = bookData.like == 1
                        ? "#EA1D24".hexToColor()
                        : "#EBEBEB".hexToColor();
                    
                    // Like 버튼 등록
                    objResult.GetComponent<FrameResult>().objLikeBtn.GetComponent<Button>().onClick
                        .RemoveAllListeners();
                    
                    // Listeners are cleared before each AddListener so showing the result more
                    // than once does not stack handlers. A tap flips like between 1 and 0, sends
                    // it, and then applies the server's like and count to both the icon and
                    // bookData.
                    objResult.GetComponent<FrameResult>().objLikeBtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in");
                        
                        bookData.like = bookData.like == 1 ? 0 : 1;
                        objResult.GetComponent<FrameResult>().RequestBookLike(bookData.idx, bookData.like, resBook =>
                        {
                            objResult.GetComponent<FrameResult>().imgLike.color = resBook.like == 1
                                ? "#EA1D24".hexToColor()
                                : "#EBEBEB".hexToColor();
                            objResult.GetComponent<FrameResult>().textLikeCnt.text =
                                resBook.likeCount.ToString();    
                            
                            bookData.like = resBook.like;
                            bookData.likeCount = resBook.likeCount;
                        });
                    });

                    // 다시 읽기 버튼 등록
                    objResult.GetComponent<FrameResult>().objReadBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                    // Reading again hides the result, shows the viewer and restarts reading state
                    // through RequestBookRestart; the quiz button label reads "Next" for status
                    // "4".
                    objResult.GetComponent<FrameResult>().objReadBtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in");
                        
                        objResult.SetActive(false);
                        objEbook.SetActive(true);
                        
                        RequestBookRestart();
                        objQuizDiagramBtn.gameObject.SetActive(true);
                        objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().textLabel.text = AppManager.Instance.selectedBookItemDao.status.Equals("4") ? "Next" : "Quiz & Diagram";
                    });

                    // 퀴즈 하기 버튼 등록
                    objResult.GetComponent<FrameResult>().objQuizBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                    // The quiz and diagram buttons differ only in which of bIsPlayQuiz and
                    // bIsPlayDiagram is true before moving to the quiz and diagram screen.
                    objResult.GetComponent<FrameResult>().objQuizBtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in");
                        
                        objResult.SetActive(false);
                        objEbook.SetActive(true);
                        objQuizDiagramBtn.gameObject.SetActive(true);
                        objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().textLabel.text = AppManager.Instance.selectedBookItemDao.status.Equals("4") ? "Next" : "Quiz & Diagram";

                        AppManager.Instance.bIsPlayQuiz = true;
                        AppManager.Instance.bIsPlayDiagram = false;
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                    });
                    
                    // 진단 하기 버튼 등록
                    objResult.GetComponent<FrameResult>().objDiagramBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                    objResult.GetComponent<FrameResult>().objDiagramBtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in");
                        
                        objResult.SetActive(false);
                        objEbook.SetActive(true);
                        objQuizDiagramBtn.gameObject.SetActive(true);
                        objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().textLabel.text = AppManager.Instance.selectedBookItemDao.status.Equals("4") ? "Next" : "Quiz & Diagram";

                        AppManager.Instance.bIsPlayQuiz = false;
                        AppManager.Instance.bIsPlayDiagram = true;
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                    });
                    
                    // 책 상세 페이지 이동
                    objResult.GetComponent<FrameResult>().objBookDetailBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                    // The detail popup opens from the result frame; when it closes, the like state
                    // is copied back only if the selected book still has the same isbn as
                    // bookData.
                    objResult.GetComponent<FrameResult>().objBookDetailBtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in");
                        
                        AppManager.Instance.ShowBookDetailPopup(true, true, () =>
                        {
                            AppManager.Instance.PlayEffect("sound_common_button_default_close");
                            // 팝업이 닫히면 전달
                            if (bookData.isbn.Equals(AppManager.Instance.selectedBookItemDao.isbn))
                            {
                                // Like flag and count are read from the popup's first child
                                // BookDetailScript, so the result frame shows any change made
                                // inside the popup.
                                var likeFlag = AppManager.Instance.objPopupBookDetail.transform.GetChild(0).GetComponent<BookDetailScript>().likeFlag;
                                var resStrLikeCnt = AppManager.Instance.objPopupBookDetail.transform.GetChild(0).GetComponent<BookDetailScript>().bookDetail.textLikeCnt.text;
                                objResult.GetComponent<FrameResult>().imgLike.color = likeFlag == 1
                                    ? "#EA1D24".hexToColor()
                                    : "#EBEBEB".hexToColor();
                                objResult.GetComponent<FrameResult>().textLikeCnt.text = resStrLikeCnt;
                            }
                        
                            // After closing, the screen history shifts back one step and the
                            // current screen is set to the viewer again, undoing the history entry
                            // the popup navigation added.
                            AppManager.Instance.ShowBookDetailPopup(false);
                            AppManager.Instance.preScreen = AppManager.Instance.preScreen02;
                            AppManager.Instance.preScreen02 = AppManager.Instance.preScreen03;
                            AppManager.Instance.curScreen = eScreenType.EbookViewer;
                        });
                    });
                }
            }, (BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res) => { bIsWaitingResonse = false; });
        }

        // 책의 다시 읽기 이벤트 
        private void RequestBookRestart()
        {
            // All local reading progress is wiped first: read and saved page lists, progress
            // units, slider and audio, and the quiz button is disabled until the start response
            // says otherwise.
            Debug.Log("<color=orange>RequestBookRestart </color> ");

            bookReadInfo.readPageList.Clear();
            listSavePageNo.Clear();

            foreach (var p in listPageProgressUnit)
            {
                p.EnableUnit(false, true);
            }

            pageSlider.value = 0;
            PlayAudioObject(false);
            thisAudioSource.Stop();

            objQuizDiagramBtn.gameObject.SetActive(true);
            objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().SetButtonState(false);
            objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().textLabel.text = AppManager.Instance.selectedBookItemDao.status.Equals("4") ? "Next" : "Quiz & Diagram";

            RequestDao request = new RequestDao();
            request.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;

            request.book = new RequestBookDao(AppManager.Instance.selectedBookItemDao.idx);

            // The start response replaces RequestManager's stored response and bookReadInfo, and
            // its status is set to "1" so CheckBookEnd can later mark it "2" again.
            RequestManager.Instance.doPost(Constants.urlBookStart, request, (BestHTTP.HTTPResponse res, ResponseDao responseDao) =>
            {
                RequestManager.Instance.responseDao = responseDao;
                var resultDao = responseDao.result;

                Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
                Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);
                if (ResultDao.IsSucess(resultDao))
                {
                    AppManager.Instance.indexBookRead = responseDao.read.readIndex;
                    bookReadInfo = responseDao.read;
                    bookReadInfo.status = "1";
                    frameBookInfo.gameObject.SetActive(false);
                    textBookTitle.text = AppManager.Instance.selectedBookItemDao.title;

                    objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().textLabel.text = AppManager.Instance.selectedBookItemDao.status.Equals("4") ? "Next" : "Quiz & Diagram";
                    // Books with status "2" or "3" enable the quiz button at once; others enable
                    // it only when the read page list already covers pageTotalCount pages.
                    if (AppManager.Instance.selectedBookItemDao.status.Equals("2") ||
                        AppManager.Instance.selectedBookItemDao.status.Equals("3"))
                    {
                        objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().SetButtonState(true);
                    }
                    else
                    {
                        objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().SetButtonState(bookReadInfo.readPageList.Count >= pageTotalCount);
                    }

                    Debug.Log("bIsDataCashing " + bIsDataCashing);
                    
                    // A running page-object build is stopped before a new CoMakePageObject starts,
                    // so only one build coroutine is active.
                    if (coMakePageObject != null)
                    {
                        StopCoroutine(coMakePageObject);
                    }

                    coMakePageObject = StartCoroutine(CoMakePageObject());

                    AppManager.Instance.EnableSpinnerUI(false);

                    // Caching restarts from the current page index, with bIsCashingBookData set to
                    // true around the call.
                    if (AppManager.Instance.bIsCashingBookData == true && bIsCashingBookData == false)
                    {
                        bIsCashingBookData = true;
                        GetCurrentPageIndex();
                        CashingData(currentPageIndex);
                        bIsCashingBookData = false;
                    }
                    else
                    {
                        bIsCashingBookData = true;
                        GetCurrentPageIndex();
                        CashingData(currentPageIndex);
                        bIsCashingBookData = false;
                    }
                }
            }, (BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res) => { });
        }

        /// <summary>
        /// Called as pages are saved. Once listSavePageNo holds at least pageTotalCount entries and
        /// the book is not already at status "2", it marks the book read, enables the quiz button
        /// and starts the result popup; bIsWaitingShowResultPopup and the status check keep this
        /// from firing twice.
        /// </summary>
        void CheckBookEnd()
        {
            if (bIsWaitingShowResultPopup)
                return;
            
            // For status "4" the book is marked locally straight away; otherwise RequestReadEnd
            // runs first and the same steps happen in its callback.
            if (AppManager.Instance.selectedBookItemDao.status.Equals("4"))
            {
                if (!bookReadInfo.status.Equals("2") && listSavePageNo.Count >= pageTotalCount)
                {
                    bookReadInfo.status = "2";
                    objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().SetButtonState(true);
                    StartCoroutine(nameof(CoShowResultPopup));
                }
            }
            else // 무료로 볼수 있는 경우 End를 호출
            {
                if (!bookReadInfo.status.Equals("2") && listSavePageNo.Count >= pageTotalCount)
                {
                    RequestReadEnd(() =>
                    {
                        bookReadInfo.status = "2";
                        objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().SetButtonState(true);
                        StartCoroutine(nameof(CoShowResultPopup));
                    });
                }
            }
        }
        
        /// <summary>
        /// Holds the popup until the current audio has finished, then one more second, so narration
        /// is not cut off; the waiting flag blocks CheckBookEnd during this time.
        /// </summary>
        IEnumerator CoShowResultPopup()
        {
            bIsWaitingShowResultPopup = true;
            while (thisAudioSource.isPlaying)
            {
                yield return null;
            }
            
            yield return new WaitForSeconds(1);
            bIsWaitingShowResultPopup = false;
            if (AppManager.Instance.selectedBookItemDao.status.Equals("4"))
            {
                // For status "4" the second button ends the read on the server and then shows the
                // result frame; the first button only closes the popup.
                PopupManager.Instance.ShowPopup(this, ePopupType.BookNextStepResult,null, (sender, result) =>
                {
                    if (result == ePopupTypeResult.ButtonOneClick)
                    {
                        
                    }
                    else if (result == ePopupTypeResult.ButtonTwoClick)
                    {
        
                        RequestReadEnd(() =>
                        {
                            RequestBookResult();
                        });
                        
                    }
                }, null);
            }
            else
            {
                // For other books the second button leads to the quiz, switching to landscape
                // first when the viewer is in portrait.
                PopupManager.Instance.ShowPopup(this, ePopupType.BookNextStep,null, (sender, result) =>
                {
                    if (result == ePopupTypeResult.ButtonOneClick)
                    {
                    
                    }
                    else if (result == ePopupTypeResult.ButtonTwoClick)
                    {
                        if (AppManager.Instance.bIsPortraitMode)
                        {
                            SetLandscapeMode();
                        }
                    
                        AppManager.Instance.bIsPlayQuiz = true;
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                    }
                }, null);
            }
            
        }
        
        /// <summary>
        /// Keeps listPageData limited to a window of pages around _pageIndex and starts loading
        /// that window. Any previous caching coroutine is stopped first so two never run at once.
        /// </summary>
        void CashingData(int _pageIndex)
        {
            bIsDataCashing = true;

            Debug.Log("CashingData _pageIndex " + _pageIndex);

            Debug.Log("CashingData _pageIndex " + _pageIndex);
            

            if (lastCashingCoroutine != null)
            {
                StopCoroutine(lastCashingCoroutine);
                lastCashingCoroutine = null;
            }
            
            listCashingPageIndex.Clear();
            // The window reaches 2 pages each way when bIsSmallRamSize is set, otherwise 4.
            int _value = bIsSmallRamSize ? 2 : 4;
            
            // With two pages per screen the window widens to cover the partner page: page 6 (even,
            // left side) with reach 4 gives max 6 + 1 + 4 = 11 and min 6 - 0 - 4 = 2, so pages 2
            // to 11; max is clamped to pageTotalCount and min to 0. With one page per screen the
            // modulus is always 0, so max gains 1 and min never loses one.
            int maxIdx = _pageIndex + (_pageIndex % pageCountOnScreen == 0 ? 1 : 0) + _value >= pageTotalCount ? pageTotalCount : _pageIndex + (_pageIndex % pageCountOnScreen == 0 ? 1 : 0) + _value;
            int minIdx = _pageIndex - (_pageIndex % pageCountOnScreen == 1 ? 1 : 0) - _value < 0 ? 0 : _pageIndex - (_pageIndex % pageCountOnScreen == 1 ? 1 : 0) - _value;

            Debug.Log("CashingData maxIdx " + maxIdx);
            Debug.Log("CashingData minIdx " + minIdx);
            
            for (int i = minIdx; i <= maxIdx; ++i)
            {
                if (!listCashingPageIndex.Contains(i))
                {
                    listCashingPageIndex.Add(i);   
                }
            }

            // Walking backwards lets entries be removed without skipping the next one; each page
            // outside the window has its data cleared before it leaves the list.
            for (int i = listPageData.Count - 1; i >= 0; --i)
            {
                var excludeData = listPageData[i];
                if (!listCashingPageIndex.Contains(excludeData.pageIndex))
                {
                    Debug.Log("listPageData Remove  " + excludeData.pageIndex);
                    excludeData.ClearData();
                    listPageData.Remove(excludeData);
                }
            }

            // The coroutine handle is kept so the next call can stop it before caching a new
            // window.
            lastCashingCoroutine = StartCoroutine(CoCashingPageDatas());
        }
    }
}
