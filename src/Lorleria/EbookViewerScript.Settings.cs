/*
 * Handles slider-driven page jumps, sizing of the side navigation buttons, and switching between
 * the reading view and the settings panel for the ebook viewer. CoJumpSliderPage fades the page
 * container out and waits for caching to finish. It then waits for the target page, and the other
 * page of its spread, to appear in listPageData before it swaps the visible page object, restarts
 * audio and requests the spread. It finishes through SetSizeSideButton, whose coroutine reads the
 * loaded page edges to size the previous and next buttons. EnableEbookSetting cross-fades the
 * viewer and settings canvas groups, locking swipes while settings are open and rebuilding the
 * progress bar units on return.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Linq;
using System.Collections;
using BestHTTP;
using System.Collections.Generic;

namespace Lorleria
{
    public partial class EbookViewerScript : MonoBehaviour
    {
        public List<Sprite> imagePages = new List<Sprite>();
        public List<AudioClip> soundPages = new List<AudioClip>();

        /// <summary>
        /// Used as a modulus to find a page's place in its spread. With 2, an even index is the
        /// left page and an odd index is the right page.
        /// </summary>
        [SerializeField]
        int pageCountOnScreen = 2;

        /// <summary>
        /// Indexed from 0 to pageTotalCount - 1 by CoRefleshProgressbarUnit, so it must hold at
        /// least pageTotalCount units. Its Count also limits the partner index passed by
        /// CoJumpSliderPage.
        /// </summary>
        public List<EbookPageProgressUnit> listPageProgressUnit = new List<EbookPageProgressUnit>();
        private List<Texture2D> listTempTexture = new List<Texture2D>();
        
        public List<SavePageDataInfo> listSavePageNo = new List<SavePageDataInfo>();

        public float fAudioSpeed = 1.0f;
        [SerializeField]
        int savedPageIndex = -1;
        bool bIsOnFirstBookPage = true;
        bool bIsTextHighlight = true;
        bool bIsSmallRamSize = true;

        public bool bIsShowMenu = true;

        public float MIN_SWIPE_DISTANCE = .23f;

        /// <summary>
        /// CoJumpSliderPage polls this list for entries whose pageIndex matches, and
        /// CoSetSizeSideButton reads edge positions and widths from those entries.
        /// </summary>
        [Header("====================================")]
        [Header("Ebook Runtime Resource Loading")]
        [Header("====================================")]
        public List<EbookPageDataObject> listPageData = new List<EbookPageDataObject>();
        public List<int> listCashingPageIndex = new List<int>();

        /// <summary>
        /// Reason passed to StartAudioLoading; in this file only PageSlider is used.
        /// </summary>
        private enum eAudioLoading
        {
            None,
            PageSlider,
            EndAudioCheck,
            ChangeAudioTimeBackward,
            ChangeAudioTimeForward,
            ClickPlayAudio,
        }


        IEnumerator CoJumpSliderPage(int _prevPageIdx)
        {
            Debug.Log($"<color=orange>RequestReadPage CoJumpSliderPage currentPageIndex {currentPageIndex}  _PrevPageIndex {_prevPageIdx} </color> : ");

            // The container stays faded out while the coroutine waits, and is faded back in once
            // the page data is present.
            canvasGroupEbookContainer.DOFade(0, .25f);
            if (thisAudioSource != null) thisAudioSource.Stop();

            // Polls once per frame; nothing below runs until caching clears.
            while (bIsDataCashing)
            {
                yield return null;
            }
            Debug.Log($"<color=orange>CoJumpSliderPage currentPageIndex {currentPageIndex}  bIsDataCashing {bIsDataCashing} </color> : ");


            // There is no timeout, so the coroutine stays here until an entry for the target page
            // is added.
            while (!listPageData.Any(page => page.pageIndex == currentPageIndex))
            {
                yield return null;
            }

            Debug.Log($"<color=orange>CoJumpSliderPage currentPageIndex {currentPageIndex}  listPageData Any </color> : ");

            // The spread partner is also awaited. With 2 pages per screen, jumping to page 4 waits
            // for page 5 if it exists, and jumping to page 5 waits for page 4.
            if (currentPageIndex % pageCountOnScreen == 0)
            {
                if (currentPageIndex + 1 < pageTotalCount)
                {
                    while (!listPageData.Any(page => page.pageIndex == currentPageIndex + 1))
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                if (currentPageIndex - 1 >= 0)
                {
                    while (!listPageData.Any(page => page.pageIndex == currentPageIndex - 1))
                    {
                        yield return null;
                    }
                }
            }

            // Stays false when the slider lands on the same index as before, so the page object is
            // not swapped and audio is not restarted.
            bool bIsMovePage = false;

            if (currentPageIndex > _prevPageIdx)
            {
                Debug.Log("OnPageSliderValueChanged forward ");
                bIsMovePage = true;
            }
            else if (currentPageIndex < _prevPageIdx)
            {
                Debug.Log("OnPageSliderValueChanged backward ");
                bIsMovePage = true;
            }

            canvasGroupEbookContainer.DOFade(1, .25f);

            // The current object is marked unassigned with index -1 and hidden. When the page
            // changes, the object GetNextPageObject returns for currentPageObjectIndex is shown
            // instead.
            EbookPageObject _pageObject = GetCurrentPageObject();
            _pageObject.indexPage = -1;
            _pageObject.thisUIView.SetActive(false);

            if (bIsMovePage)
            {
                GetNextPageObject(currentPageObjectIndex).thisUIView.SetActive(true);
                thisAudioSource.Stop();

                StartAudioLoading(currentPageIndex, eAudioLoading.PageSlider);
            }

            // For a left page the right partner is requested, or -1 when none exists. With 9
            // progress units and page 8, nextIdx 9 is not below 9, so -1 is passed. The final else
            // is reachable only when pageCountOnScreen exceeds 2; it just releases the move lock.
            if (currentPageIndex % pageCountOnScreen == 0)
            {
                int nextIdx = currentPageIndex + 1;
                RequestReadPage(currentPageIndex, (nextIdx < listPageProgressUnit.Count) ? nextIdx : -1, _prevPageIdx);
            }
            else if (currentPageIndex % pageCountOnScreen == (pageCountOnScreen - 1))
            {
                RequestReadPage(currentPageIndex, currentPageIndex - 1, _prevPageIdx);
            }
            else
            {
                bIsLockMovePage = false;
            }

            SetSizeSideButton();
            AppManager.Instance.EnableSpinnerUI(false);
        }

        /// <summary>
        /// StopCoroutine by string only stops coroutines started by string, which is why both calls
        /// use the name; at most one sizing pass runs at a time.
        /// </summary>
        public void SetSizeSideButton()
        {
            StopCoroutine("CoSetSizeSideButton");
            StartCoroutine("CoSetSizeSideButton");
        }

        IEnumerator CoSetSizeSideButton()
        {
            // Waits one frame before reading page sizes.
            yield return null;

            // 줌일때 16:9 비율 유지로 제작하다보니, 양쪽 페이지의 캔버스 크기가 다를수 있음.
            // 캔버스 크기에 따른 슬라이더 버튼 크기를 설정해줌

            float _curWidth = 900;

            // If no matching entry exists, _curWidth stays 900 and leftPosX and rightPosX keep
            // their previous values.
            Debug.Log($"SetSizeSideButton bIsPortraitMode " + AppManager.Instance.bIsPortraitMode);

            // In landscape two pages are shown. The left edge comes from the left page and the
            // right edge from the right page, while _curWidth is taken from whichever matching
            // entry comes last in list order.
            if (!AppManager.Instance.bIsPortraitMode)
            {
                if (currentPageIndex % pageCountOnScreen == (pageCountOnScreen - 1))
                {
                    foreach (EbookPageDataObject _item in listPageData)
                    {
                        if (_item.pageIndex == currentPageIndex - 1)
                        {
                            // Each matching entry is awaited until its image box has finished
                            // loading, so the sizes reflect the laid-out page.
                            while (_item.bLoadingCompleteImageBox == false)
                            {
                                yield return null;
                            }

                            leftPosX = _item.leftPosX;
                            _curWidth = _item.curWidth;
                        }
                        else if (_item.pageIndex == currentPageIndex)
                        {
                            while (_item.bLoadingCompleteImageBox == false)
                            {
                                yield return null;
                            }

                            rightPosX = _item.rightPosX;
                            _curWidth = _item.curWidth;
                        }
                    }
                }
                else if (currentPageIndex % pageCountOnScreen == 0)
                {
                    foreach (EbookPageDataObject _item in listPageData)
                    {
                        if (_item.pageIndex == currentPageIndex)
                        {
                            while (_item.bLoadingCompleteImageBox == false)
                            {
                                yield return null;
                            }

                            leftPosX = _item.leftPosX;
                            _curWidth = _item.curWidth;
                        }
                        else if (_item.pageIndex == currentPageIndex + 1)
                        {
                            while (_item.bLoadingCompleteImageBox == false)
                            {
                                yield return null;
                            }

                            rightPosX = _item.rightPosX;
                            _curWidth = _item.curWidth;
                        }
                    }
                }
            }
            else
            {
                // In portrait one page is shown, so both edges and the width come from the current
                // page, and the loop stops at the first match.
                if (currentPageIndex % pageCountOnScreen == (pageCountOnScreen - 1))
                {
                    foreach (EbookPageDataObject _item in listPageData)
                    {
                        if (_item.pageIndex == currentPageIndex)
                        {
                            while (_item.bLoadingCompleteImageBox == false)
                            {
                                yield return null;
                            }

                            leftPosX = _item.leftPosX;
                            rightPosX = _item.rightPosX;
                            _curWidth = _item.curWidth;

                            break;
                        }
                    }
                }
                else if (currentPageIndex % pageCountOnScreen == 0)
                {
                    foreach (EbookPageDataObject _item in listPageData)
                    {
                        if (_item.pageIndex == currentPageIndex)
                        {
                            while (_item.bLoadingCompleteImageBox == false)
                            {
                                yield return null;
                            }

                            leftPosX = _item.leftPosX;
                            rightPosX = _item.rightPosX;
                            _curWidth = _item.curWidth;

                            break;
                        }
                    }
                }
            }

            // In landscape the width covers two pages. For example, width 900 is doubled to 1800,
            // and on a 1920-pixel screen the padding is 60, so the previous button gets width 60 +
            // leftPosX and the full screen height.
            _curWidth = AppManager.Instance.bIsPortraitMode ? _curWidth : _curWidth * 2;
            float _paddingWidth = (Screen.width - _curWidth) / 2;

            objBtnPrevScreen.GetComponent<RectTransform>().sizeDelta = new Vector2(_paddingWidth + leftPosX, Screen.height);
            objBtnNextScreen.GetComponent<RectTransform>().sizeDelta = new Vector2(_paddingWidth + rightPosX, Screen.height);

        }

        /// <summary>
        /// Opening settings calls StopAllCoroutines, which cancels any pending page jump or sizing
        /// pass on this behaviour, and it locks swiping. Closing settings unlocks swiping only
        /// after the viewer has fully faded in.
        /// </summary>
        public void EnableEbookSetting(bool _bEnable)
        {
            if (_bEnable)
            {
                bIsLockOrientation = false;
                bIsLockSwape = true;
                StopAllCoroutines();
                SetAudioPause();
                EnableGuideMenu(false);
                ShowTopDownMenu(false);
                if (coShowGuideMenuOnOff != null) StopCoroutine(coShowGuideMenuOnOff);
                if (uiViewGuideMenuShow != null) uiViewGuideMenuShow.gameObject.SetActive(false);
                if (uiViewGuideMenuClose != null) uiViewGuideMenuClose.gameObject.SetActive(false);

                canvasGroupEbookSetting.gameObject.SetActive(true);
                canvasGroupEbookSetting.alpha = 0;

                // For phones and tablets the two-page toggle shows ON in portrait and OFF in
                // landscape. Other devices leave the toggle unchanged.
                if (AppManager.Instance.bIsMobilePhone && !AppManager.Instance.bIsPortraitMode)
                {
                    uiToggleTwoPage.GetComponent<Animator>().SetTrigger("ToggleOFF");
                    uiToggleTwoPage.GetComponent<Toggle>().isOn = false;
                }
                else if (AppManager.Instance.bIsMobilePhone && AppManager.Instance.bIsPortraitMode)
                {
                    uiToggleTwoPage.GetComponent<Animator>().SetTrigger("ToggleON");
                    uiToggleTwoPage.GetComponent<Toggle>().isOn = true;
                }
                else if (AppManager.Instance.bIsMobileTablet && !AppManager.Instance.bIsPortraitMode)
                {
                    uiToggleTwoPage.GetComponent<Animator>().SetTrigger("ToggleOFF");
                    uiToggleTwoPage.GetComponent<Toggle>().isOn = false;
                }
                else if (AppManager.Instance.bIsMobileTablet && AppManager.Instance.bIsPortraitMode)
                {
                    uiToggleTwoPage.GetComponent<Animator>().SetTrigger("ToggleON");
                    uiToggleTwoPage.GetComponent<Toggle>().isOn = true;
                }

                canvasGroupEbookViewer.DOFade(0, MAX_SWIPE_TIME);
                // The settings panel starts fading in only after the viewer's fade-out time, and
                // the viewer is deactivated once that fade ends.
                canvasGroupEbookSetting.DOFade(1, MAX_SWIPE_TIME).SetDelay(MAX_SWIPE_TIME).OnComplete(() =>
                {
                    canvasGroupEbookViewer.gameObject.SetActive(false);
                });
            }
            else
            {
                // The viewer is activated at alpha 0 so it can fade in while the settings panel
                // fades out.
                canvasGroupEbookViewer.gameObject.SetActive(true);
                canvasGroupEbookViewer.alpha = 0;
                ShowTopDownMenu(true);

                StartCoroutine(CoRefleshProgressbarUnit());

                canvasGroupEbookSetting.DOFade(0, .35f);
                canvasGroupEbookViewer.DOFade(1, MAX_SWIPE_TIME).OnComplete(() =>
                {
                    canvasGroupEbookSetting.gameObject.SetActive(false);
                    bIsLockSwape = false;
                });
            }
        }

        /// <summary>
        /// Hides the slider and waits half a second before reading its width. Unit 0 gets zero
        /// width, so the other pageTotalCount - 1 units span the slider. A width of 800 with 5
        /// pages gives units of 0, 200, 200, 200 and 200.
        /// </summary>
        IEnumerator CoRefleshProgressbarUnit()
        {
            pageSlider.GetComponent<CanvasGroup>().alpha = 0;

            yield return new WaitForSeconds(0.5f);

            float _width = pageSlider.GetComponent<RectTransform>().rect.width;
            Debug.Log("pageSlider _width " + _width);

            float _unitLength = _width / (pageTotalCount - 1);
            Debug.Log("_unitLength " + _unitLength);

            float _unitHeight = prefabBookPageProgressUnit.GetComponent<RectTransform>().rect.height;
            Debug.Log("_unitHeight " + _unitHeight);

            for (int i = 0; i < pageTotalCount; i++)
            {
                if (i == 0)
                {
                    listPageProgressUnit[i].GetComponent<RectTransform>().sizeDelta = 
                        new Vector2(_unitLength * 0, _unitHeight);
                }
                else
                {
                    listPageProgressUnit[i].GetComponent<RectTransform>().sizeDelta = 
                        new Vector2(_unitLength, _unitHeight);
                }
            }

            yield return null;

            // Turning the slider off for a frame and back on makes it go through its disable and
            // enable again with the new unit sizes, before it fades back in.
            pageSlider.gameObject.SetActive(false);

            yield return null;

            pageSlider.gameObject.SetActive(true);

            pageSlider.GetComponent<CanvasGroup>().DOFade(1, 0.1f);

        }

        /// <summary>
        /// The argument is ignored: the mode flips from the current bIsPortraitMode. The toggle is
        /// set OFF when switching to landscape and ON when switching to portrait, the same mapping
        /// EnableEbookSetting uses.
        /// </summary>
        public void ClickToggleLandscapeMode(bool _bLandscapeMode)
        {
            if (AppManager.Instance.bIsPortraitMode)
            {
                SetLandscapeMode();

                uiToggleTwoPage.GetComponent<Animator>().SetTrigger("ToggleOFF");
                uiToggleTwoPage.GetComponent<Toggle>().isOn = false;
            }
            else
            {
                SetPortraitMode();

                uiToggleTwoPage.GetComponent<Animator>().SetTrigger("ToggleON");
                uiToggleTwoPage.GetComponent<Toggle>().isOn = true;
            }
        }
        
        /// <summary>
        /// Pauses the source rather than stopping it, and also passes false to PlayAudioObject.
        /// </summary>
        private void SetAudioPause()
        {
            thisAudioSource.Pause();
            PlayAudioObject(false);
        }
        
    }
}
