/*
 * Handles the e-book viewer's teardown, its server calls and its on-screen chrome, as one part of
 * a partial MonoBehaviour. OnDisable tears the view down and, unless bIsCashingBookData is set,
 * calls ClearCashingData, which frees page objects, textures, clips and page data and resets the
 * load flags. The request methods each build a RequestDao with the logged-in account's access key,
 * post it through RequestManager.doPost, and clear bIsWaitingResonse in both the success and the
 * error delegate. RequestReadPage also records per-page read times in listSavePageNo and lights
 * progress units. ShowTopDownMenu resizes the book area and then calls RefleshPageWordBox, which
 * fits the page images to that area and repositions word boxes, while ClickMenuOnOff pairs each
 * menu toggle with a timed hint coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using LoopScrollRect;
using NAudio.Wave;
using NVorbis;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Events;
using System.Net.Sockets;
using UnityEngine.Video;


using Cysharp.Threading.Tasks;


namespace Lorleria
{
    public partial class EbookViewerScript : MonoBehaviour
    {
        /// <summary>
        /// 화면 초기화
        /// </summary>
        private void OnDisable()
        {
            // Nothing is torn down while the app is still loading, so a disable during startup
            // leaves cached book data and running sounds as they are.
            if (AppManager.Instance.bIsLoadingComplete == false)
                return;

            // Cached data survives a disable only while bIsCashingBookData is set;
            // ClearCashingData itself sets that flag back to false.
            if (bIsCashingBookData == false)
            {
                ClearCashingData();
            }

            bIsCompletedData = false;

            //슬라이더 끄기
            objPageZoomSlider.SetActive(false);

            if (coroutineCheckEndAudio != null)
                StopCoroutine(coroutineCheckEndAudio);
            objPopupSliderInfo.SetActive(true);

            if (objBookLoading != null)
                objBookLoading.SetActive(false);
            
            //오디어 관련 코루틴 종료
            StopAllCoroutines();

            //이북 끄면서 소리 끄기 
            AppManager.Instance.StopSound();
            AppManager.Instance.StopEffectNoOneShot();

            // Leaving the viewer while in portrait switches the app back to landscape.
            if(AppManager.Instance.bIsPortraitMode)
                AppManager.Instance.SetLandscapeMode();
        }

        /// <summary>
        /// 캐시 데이터 정리
        /// </summary>
        public void ClearCashingData() 
        {
            UnityEngine.Debug.Log("ClearCashingData");

            // Unity defers Destroy to the end of the frame, so the list can be cleared right after
            // without touching dead objects.
            foreach (var pageInfo in listPageProgressUnit)
            {
                GameObject.Destroy(pageInfo.gameObject);
            }

            listPageProgressUnit.Clear();

            foreach (var texture in listTempTexture)
            {
                GameObject.Destroy(texture);
            }

            // coverImage is only dropped as a reference here, not destroyed.
            coverImage = null;
            for (int i = 0; i < imagePages.Count; i++)
            {
                imagePages[i] = null;
                Destroy(imagePages[i]);
            }
            imagePages.Clear();

            // Clips named emptyAudioClip are not passed to Destroy, so a placeholder clip with
            // that name outlives the clear; every slot is still nulled before the list is emptied.
            for (int i = 0; i < soundPages.Count; i++)
            {
                if (soundPages[i].name != "emptyAudioClip")
                    Destroy(soundPages[i]);
                soundPages[i] = null;
            }
            soundPages.Clear();

            // The load flags go back to incomplete, savedPageIndex to -1 and bIsCashingBookData to
            // false, so a later OnDisable clears again unless the flag is set anew.
            bIsCompletedImage = false;
            bIsCompletedSound = false;
            bIsCompletedData = false;
            savedPageIndex = -1;
            bIsCashingBookData = false;
            thisAudioSource.clip = null;

            // maxValue is set before value; Slider clamps value to its range, so the order keeps
            // the second assignment inside the new range.
            pageSlider.maxValue = 0;
            pageSlider.value = 0;

            bIsDataCashing = false;

            // Each page data gets ClearData before the list drops it, so its own resources are
            // released first.
            foreach (var pageData in listPageData)
            {
                pageData.ClearData();
            }
            listPageData.Clear();

            // A forced generation-0 collection followed by Resources.UnloadUnusedAssets lets Unity
            // free textures and clips that no longer have references; UnloadUnusedAssets runs
            // asynchronously, so memory can drop a few frames later.
            GC.Collect(0, GCCollectionMode.Forced);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 페이지 읽기
        /// </summary>
        /// <param name="_NowPageIndex"></param>
        /// <param name="_AnotherPageIndex"></param>
        /// <param name="_PrevPageIndex"></param>
        public void RequestReadPage(int _NowPageIndex, int _AnotherPageIndex = -1, int _PrevPageIndex=-1)
        {
            // Only one request runs at a time: while a post is pending the call returns at once
            // and the page read is dropped, not queued. RequestReadEnd and both vocabulary
            // requests set the same flag, so a page read asked for during them is dropped too.
            if (bIsWaitingResonse)
                return;

            Lorleria.Http.RequestDao requestDao = new Lorleria.Http.RequestDao();
            UnityEngine.Debug.Log($"<color=orange>RequestReadPage _NowPageIndex {_NowPageIndex}  _AnotherPageIndex {_AnotherPageIndex}  _PrevPageIndex {_PrevPageIndex} </color> : ");

            // bIsLockMovePage is held true until one of the two delegates below clears it.
            bIsWaitingResonse = true;
            bIsLockMovePage = true;

            //페이지 읽기
            requestDao.accessKey = Singleton<Lorleria.Http.RequestManager>.Instance.responseLoginDao.account.accessKey;
            requestDao.read = new Lorleria.Http.ReadPageDao();
            requestDao.read.readIndex = AppManager.Instance.indexBookRead;

            requestDao.read.pageIn = new Lorleria.Http.ReadPageInDao();
            // viewType carries pageCountOnScreen and auto is always sent as "N" from here.
            requestDao.read.pageIn.auto = "N";
            requestDao.read.pageIn.viewType = pageCountOnScreen;
            // The current page always goes first in pageNumberList; the response's pageIndexList
            // is read in that same order below.
            requestDao.read.pageIn.pageNumberList.Add(_NowPageIndex);

            //한 화면에 페이지가 두개 이상 표시 될때
            if (_AnotherPageIndex != -1)
            {
                requestDao.read.pageIn.pageNumberList.Add(_AnotherPageIndex);
            }

            //전 화면 데이터 종료 처리
            if (_PrevPageIndex != -1)
            {
                // One timestamp closes the previous screen's page. The loop stops at the first
                // saved entry for _PrevPageIndex; a pageIdx of 0 is taken as no server index, so
                // no pageOut is sent. Otherwise readSec is the whole seconds since startTime,
                // truncated by the cast: a start at 10:00:00 and an end at 10:00:42.7 sends 42.
                // Only _PrevPageIndex is closed, even when two pages were on screen.
                DateTime end_time = DateTime.Now;
                foreach (SavePageDataInfo _savePageDataInfo in listSavePageNo)
                {
                    if (_savePageDataInfo.pageNo == _PrevPageIndex)
                    {
                        if (_savePageDataInfo.pageIdx == 0)
                            break;
                        
                        //페이지 아웃
                        requestDao.read.pageOut = new Lorleria.Http.ReadPageOutDao();
                        _savePageDataInfo.endTime = end_time;
                        TimeSpan resultTime = _savePageDataInfo.endTime - _savePageDataInfo.startTime;
                        requestDao.read.pageOut.pageOutList.Add(_savePageDataInfo.pageIdx);
                        requestDao.read.pageOut.readSec = (int)resultTime.TotalSeconds;

                        break;
                    }
                }
            }

            // Both delegates run later, when the post finishes; they capture the page indexes and
            // requestDao from this call.
            Singleton<Http.RequestManager>.Instance.doPost(Constants.urlBookRead, requestDao, delegate (HTTPResponse res, Http.ResponseDao responseDao)
            {
                // The waiting flag is cleared before the result check, so a failed result code
                // still lets the next request through.
                bIsWaitingResonse = false;

                Http.ResultDao resultDao = responseDao.result;
                UnityEngine.Debug.Log($"<color=green>result resultMsg </color> : {resultDao.message}");
                UnityEngine.Debug.Log($"<color=green>result resultCode</color> : {resultDao.resultCode}");
                if (Http.ResultDao.IsSucess(resultDao))
                {
                    // An entry that already exists for the current page is updated in place and
                    // its timer restarted; a new entry is added only when no entry matches.
                    bool bExist = false;
                    foreach (var _savePageDataInfo in listSavePageNo)
                    {
                        if (_savePageDataInfo.pageNo == _NowPageIndex)
                        {
                            _savePageDataInfo.startTime = DateTime.Now;
                            _savePageDataInfo.endTime = DateTime.Now;
                            // pageIndexList[0] pairs with the current page because that page went
                            // first in pageNumberList.
                            _savePageDataInfo.pageIdx = responseDao.read.pageIndexList[0];
                            bExist = true;
                            break;
                        }
                    }

                    if (!bExist)
                    {
                        SavePageDataInfo _savePageDataInfo = new SavePageDataInfo(_NowPageIndex);
                        _savePageDataInfo.pageIdx = responseDao.read.pageIndexList[0];
                        _savePageDataInfo.startTime = DateTime.Now;
                        _savePageDataInfo.endTime = DateTime.Now;
                        listSavePageNo.Add(_savePageDataInfo);
                    }

                    //AnotherPage
                    if (_AnotherPageIndex != -1)
                    {
                        // The other page takes the last element of pageIndexList; with two page
                        // numbers sent and two indexes returned that is element 1.
                        bExist = false;
                        foreach (var _savePageDataInfo in listSavePageNo)
                        {
                            if (_savePageDataInfo.pageNo == _AnotherPageIndex)
                            {
                                _savePageDataInfo.startTime = DateTime.Now;
                                _savePageDataInfo.endTime = DateTime.Now;
                                _savePageDataInfo.pageIdx = responseDao.read.pageIndexList[responseDao.read.pageIndexList.Count - 1];
                                bExist = true;
                                break;
                            }
                        }
                        if (!bExist)
                        {
                            SavePageDataInfo _savePageDataInfo = new SavePageDataInfo(_AnotherPageIndex);
                            _savePageDataInfo.pageIdx = responseDao.read.pageIndexList[responseDao.read.pageIndexList.Count - 1];
                            _savePageDataInfo.startTime = DateTime.Now;
                            _savePageDataInfo.endTime = DateTime.Now;
                            listSavePageNo.Add(_savePageDataInfo);
                        }
                    }

                    // Every saved page, not only the ones just read, lights its progress unit.
                    // pageNo is used directly as an index into listPageProgressUnit and pages at
                    // or beyond its Count are skipped; with 10 units, page 12 is ignored.
                    foreach (var _savePageDataInfo in listSavePageNo)
                    {
                        if (_savePageDataInfo.pageNo < listPageProgressUnit.Count)
                        {
                            listPageProgressUnit[_savePageDataInfo.pageNo].EnableUnit(true,true);
                            UnityEngine.Debug.Log($"<color=green>EnableUnit true {_savePageDataInfo.pageNo} </color> : ");
                        }
                    }

                    //페이지 아웃일때만
                    if (requestDao.read.pageOut != null)
                        CheckBookEnd();
                }

                // Reached whether or not the result code was a success, so page moves unlock after
                // any answer; the error delegate does the same when the post itself fails.
                bIsLockMovePage = false;
            }, delegate (HTTPRequest req, HTTPResponse res)
            {
                bIsLockMovePage = false;
                bIsWaitingResonse = false;
            });

        }

        /// <summary>
        /// 독 끝냈다고 서버에 알림
        /// </summary>
        public void RequestReadEnd(CallbackEmptyParam _callback=null)
        {
            // Unlike RequestReadPage this does not check the waiting flag first; it only sets it,
            // so any RequestReadPage made before the answer arrives returns early.
            bIsWaitingResonse = true;
            Lorleria.Http.RequestDao requestDao = new Lorleria.Http.RequestDao();
            requestDao.accessKey = Singleton<Lorleria.Http.RequestManager>.Instance.responseLoginDao.account.accessKey;
            requestDao.read = new Lorleria.Http.ReadPageDao();
            requestDao.read.readIndex = AppManager.Instance.indexBookRead;
            Singleton<Http.RequestManager>.Instance.doPost(Constants.urlBookEnd, requestDao, delegate (HTTPResponse res, Http.ResponseDao responseDao)
            {
                bIsWaitingResonse = false;
                Http.ResultDao resultDao = responseDao.result;
                UnityEngine.Debug.Log($"<color=green>result resultMsg </color> : {resultDao.message}");
                UnityEngine.Debug.Log($"<color=green>result resultCode</color> : {resultDao.resultCode}");

                if (Http.ResultDao.IsSucess(resultDao))
                {
                    // _callback runs only on a success result; a failed code or a failed post just
                    // clears the flag.
                    if (_callback != null)
                        _callback();
                }
            }, delegate (HTTPRequest req, HTTPResponse res)
            {
                bIsWaitingResonse = false;
            });
        }

        /// <summary>
        /// 단어장에 단어 추가
        /// </summary>
        public void RequestVocaAdd(int pageNum, string sentence, string word, int wordNum, CallbackResponse _callback = null)
        {
            // Builds a vocabulary entry from the selected book's idx plus the page, sentence, word
            // and wordNum; on success the callback receives both the raw response and the parsed
            // ResponseDao.
            bIsWaitingResonse = true;
            Lorleria.Http.RequestDao requestDao = new Lorleria.Http.RequestDao();
            requestDao.accessKey = Singleton<Lorleria.Http.RequestManager>.Instance.responseLoginDao.account.accessKey;
            requestDao.vocabulary = new Lorleria.Http.RequestVocaDao();
            requestDao.vocabulary.bookIndex = AppManager.Instance.selectedBookItemDao.idx;
            requestDao.vocabulary.pageNum = pageNum;
            requestDao.vocabulary.sentence = sentence;
            requestDao.vocabulary.word = word;
            requestDao.vocabulary.wordNum = wordNum;

            Singleton<Http.RequestManager>.Instance.doPost(Constants.urlVocaAdd, requestDao, delegate (HTTPResponse res, Http.ResponseDao responseDao)
            {
                bIsWaitingResonse = false;
                Http.ResultDao resultDao = responseDao.result;
                UnityEngine.Debug.Log($"<color=green>result resultMsg </color> : {resultDao.message}");
                UnityEngine.Debug.Log($"<color=green>result resultCode</color> : {resultDao.resultCode}");
                if (Http.ResultDao.IsSucess(resultDao))
                {
                    if (_callback != null)
                        _callback(res, responseDao);
                }
            }, delegate (HTTPRequest req, HTTPResponse res)
            {
                bIsWaitingResonse = false;
            });
        }

        /// <summary>
        /// 단어장에 단어 삭제
        /// </summary>
        public void RequestVocaRemove(int wordIdx, CallbackEmptyParam _callback = null)
        {
            bIsWaitingResonse = true;
            Lorleria.Http.RequestDao requestDao = new Lorleria.Http.RequestDao();
            requestDao.accessKey = Singleton<Lorleria.Http.RequestManager>.Instance.responseLoginDao.account.accessKey;
            requestDao.vocabulary = new Lorleria.Http.RequestVocaDao();
            // Only the word's idx is sent for removal; the book, page and word fields of the
            // vocabulary object are left unset.
            requestDao.vocabulary.idx = wordIdx;

            Singleton<Http.RequestManager>.Instance.doPost(Constants.urlVocaRemove, requestDao, delegate (HTTPResponse res, Http.ResponseDao responseDao)
            {
                bIsWaitingResonse = false;
                Http.ResultDao resultDao = responseDao.result;
                UnityEngine.Debug.Log($"<color=green>result resultMsg </color> : {resultDao.message}");
                UnityEngine.Debug.Log($"<color=green>result resultCode</color> : {resultDao.resultCode}");

                if (Http.ResultDao.IsSucess(resultDao))
                {
                    if (_callback != null)
                        _callback();
                }
            }, delegate (HTTPRequest req, HTTPResponse res)
            {
                bIsWaitingResonse = false;
            });
        }

        /// <summary>
        /// Toggles drawing mode: button child 0 shows while off and child 1 while on, and
        /// bIsLockSwape follows the mode.
        /// </summary>
        public void ClickWriting()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            bIsWriting = !bIsWriting;
            btnWriting.transform.GetChild(0).gameObject.SetActive(!bIsWriting);
            btnWriting.transform.GetChild(1).gameObject.SetActive(bIsWriting);

            bIsLockSwape = bIsWriting;

            drawTextureUI.gameObject.SetActive(bIsWriting);
            if (bIsWriting)
            {
                // Forget starts the fade-in task without waiting for it, so this handler returns
                // at once.
                StartDrawTextureUI().Forget();
            }
        }

        /// <summary>
        /// Clears the drawing, keeps it invisible through a zero alpha for 500 ms, then shows it at
        /// full white. If writing is switched off within that delay, the task still finishes and
        /// sets the color on the now inactive object.
        /// </summary>
        public async UniTaskVoid StartDrawTextureUI()
        {
            drawTextureUI.Clear();
            drawTextureUI.GetComponent<RawImage>().color = new Color(1, 1, 1, 0);

            await UniTask.Delay(500);

            drawTextureUI.GetComponent<RawImage>().color = Color.white;
        }

        /// <summary>
        /// With true, both bars show at half opacity whatever the menu state; with false, they
        /// return to full opacity and their visibility follows bIsShowMenu. Alpha is reset to 1
        /// before hiding, so the next show starts opaque.
        /// </summary>
        private void ShowGuideTopDownMenu(bool _bEnable = true)
        {
            if (_bEnable)
            {
                uiViewTop.gameObject.SetActive(true);
                uiViewBottom.gameObject.SetActive(true);
                uiViewTop.GetComponent<CanvasGroup>().alpha = 0.5f;
                uiViewBottom.GetComponent<CanvasGroup>().alpha = 0.5f;
                return;
            }

            if (bIsShowMenu)
            {
                uiViewTop.gameObject.SetActive(true);
                uiViewBottom.gameObject.SetActive(true);
                uiViewTop.GetComponent<CanvasGroup>().alpha = 1;
                uiViewBottom.GetComponent<CanvasGroup>().alpha = 1;
            }
            else
            {
                uiViewTop.GetComponent<CanvasGroup>().alpha = 1;
                uiViewBottom.GetComponent<CanvasGroup>().alpha = 1;
                uiViewTop.gameObject.SetActive(false);
                uiViewBottom.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 탑다운 메뉴 활성화
        /// </summary>
        /// <param name="_bEnable"></param>
        private void ShowTopDownMenu(bool _bEnable = true)
        {
            // The back button at menu-off is active only while the menu is hidden.
            bIsShowMenu = _bEnable;
            objBackbtnAtMenuOff.SetActive(!bIsShowMenu);

            if (bIsShowMenu)
            {
                // The offsets inset the book area from top and bottom. Phones and tablets in
                // portrait use a 284 bottom inset instead of 112 and move the sound controller to
                // the band between -254 and -142; every other case uses 112 on both sides with the
                // controller between -112 and 0.
                if (AppManager.Instance.bIsMobilePhone || AppManager.Instance.bIsMobileTablet)
                {
                    if (AppManager.Instance.bIsPortraitMode)
                    {
                        rectTfBookImageRect.offsetMax = new Vector2(rectTfBookImageRect.offsetMax.x, -112f);
                        rectTfBookImageRect.offsetMin = new Vector2(rectTfBookImageRect.offsetMin.x, 284f);

                        rectTfSoundController.offsetMax = new Vector2(rectTfSoundController.offsetMax.x, -142f);
                        rectTfSoundController.offsetMin = new Vector2(rectTfSoundController.offsetMin.x, -254f);
                    }
                    else
                    {
                        rectTfBookImageRect.offsetMax = new Vector2(rectTfBookImageRect.offsetMax.x, -112f);
                        rectTfBookImageRect.offsetMin = new Vector2(rectTfBookImageRect.offsetMin.x, 112f);

                        rectTfSoundController.offsetMax = new Vector2(rectTfSoundController.offsetMax.x, 0f);
                        rectTfSoundController.offsetMin = new Vector2(rectTfSoundController.offsetMin.x, -112f);
                    }
                }
                else
                {
                    rectTfBookImageRect.offsetMax = new Vector2(rectTfBookImageRect.offsetMax.x, -112f);
                    rectTfBookImageRect.offsetMin = new Vector2(rectTfBookImageRect.offsetMin.x, 112f);

                    rectTfSoundController.offsetMax = new Vector2(rectTfSoundController.offsetMax.x, 0f);
                    rectTfSoundController.offsetMin = new Vector2(rectTfSoundController.offsetMin.x, -112f);
                }

                uiViewTop.GetComponent<CanvasGroup>().alpha = 1;
                uiViewBottom.GetComponent<CanvasGroup>().alpha = 1;
                uiViewTop.SetActive(true);
                uiViewBottom.SetActive(true);
            }
            else
            {
                // Hiding the menu lets the book area fill its parent vertically; the sound
                // controller offsets keep their last values.
                rectTfBookImageRect.offsetMax = new Vector2(rectTfBookImageRect.offsetMax.x, 0f);
                rectTfBookImageRect.offsetMin = new Vector2(rectTfBookImageRect.offsetMin.x, 0f);

                // The zoom slider and speed toggle are closed only when the bottom bar was open at
                // the time.
                if (uiViewBottom.gameObject.activeSelf)
                {
                    if (objPageZoomSlider.activeSelf)
                        objPageZoomSlider.SetActive(false);

                    if (objToggleSpeed.activeSelf)
                        objToggleSpeed.SetActive(false);
                }

                uiViewTop.SetActive(false);
                uiViewBottom.SetActive(false);
            }

            // RefleshPageWordBox reads rectTfBookImageRect.rect, so it has to run after the
            // offsets above change the area.
            RefleshPageWordBox();

            //사이드 버튼 사이즈 조절
            SetSizeSideButton();
        }

        /// <summary>
        /// 페이지 짚고 넘기기 박스 사이지
        /// </summary>
        private void RefleshPageWordBox()
        {
            // Computes one page size for all four page images from the book area and one page
            // texture's aspect ratio, then resizes the word boxes of the pages on screen.
            float width_page = 0;
            float height_page = 0;
            float rect_maxWidth;
            float rect_maxHeight;
            
            // Any pageCountOnScreen other than 1 gives each page half the area's width.
            if (pageCountOnScreen != 1)
            {
                rect_maxWidth = rectTfBookImageRect.rect.width * 0.5f;
            }
            else
            {
                rect_maxWidth = rectTfBookImageRect.rect.width;
            }

            rect_maxHeight = rectTfBookImageRect.rect.height;

            width_page = rect_maxWidth;
            height_page = rect_maxHeight;
            UnityEngine.Debug.Log($"  rect_maxWidth {rect_maxWidth}  _maxHeight {rect_maxHeight}");

            //실제 페이지 크기 구하기
            if (listPageData.Count != 0)
            {
                //1. 실제 페이지의 가로 세로 크기를 구하고 비율을 만든다.
                int idxPage = listPageData.Count > 1 ? 1 : 0;
                // Reads the texture of entry 1 when more than one page is loaded, else entry 0;
                // every page image is sized from that one ratio.
                UnityEngine.Debug.Log($"  listPageData Count {listPageData.Count} idxPage {idxPage} ");
                float _width1 = listPageData[idxPage].pageSprite.texture.width;
                float _height1 = listPageData[idxPage].pageSprite.texture.height;
                float rate_scale = _width1 / _height1;   //이 비율로 이북 배경의 크기를 만들어준다.

                //배경의 크기가 가로보다 세로가 길때
                if (rate_scale < 1)
                {
                    // Tall page, where width over height is below 1. Example: two pages on a
                    // 2000x1200 area give a 1000x1200 slot, and a 1200x1600 texture gives a ratio
                    // of 0.75. In landscape the page starts at full height, 900 by 1200; in
                    // portrait it starts at full width, 1000 by 1333.3.
                    if (AppManager.Instance.bIsPortraitMode)
                    {
                        width_page = rect_maxWidth;
                        height_page = width_page / rate_scale;
                    }
                    else
                    {
                        width_page = rect_maxHeight * rate_scale;
                        height_page = rect_maxHeight;
                    }

                    UnityEngine.Debug.Log($"가로 보다 세로가 길때  _width {width_page}  _height {height_page}");
                    //가로가 맥스사이즈를 넘었나?
                    if (rect_maxWidth <= width_page)
                    {

                        // Portrait always lands here, since width_page equals rect_maxWidth. In
                        // the example 1333.3 exceeds 1200, so the height fit gives 1200*0.75 = 900
                        // by 1200.
                        width_page = rect_maxWidth;
                        height_page = width_page / rate_scale;

                        //세로가 계산한 사이즈를 넘었으면 세로를 기준으로 맞춘다.
                        if (rect_maxHeight <= height_page)
                        {
                            width_page = rect_maxHeight * rate_scale;
                            height_page = rect_maxHeight;

                            UnityEngine.Debug.Log($"하지만 최대 허용 높이보다 크면 높이 기준으로 사이즈를 계산  _width {width_page}  _height {height_page}");
                        }

                        firstPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        firstPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        secondPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        secondPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);

                        UnityEngine.Debug.Log($"가로 보다 세로가 길때  _width {width_page}  _height {height_page}");
                    }
                    else
                    {
                        // Only the landscape case whose height fit already stays inside the width
                        // reaches here; height_page is still rect_maxHeight, so the example ends
                        // at 900 by 1200.
                        width_page = rect_maxHeight * rate_scale;

                        firstPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        firstPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        secondPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        secondPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        UnityEngine.Debug.Log($"가로 보다 세로가 길때  _width {width_page}  _height {height_page}");
                    }


                }
                else//배경의 크기가 가로보다 세로가 짧거나 같을때
                {
                    // Wide or square page: start from full width and fall back to full height if
                    // that overflows. A 1600x1200 texture (ratio 1.333) in a 1000x1200 slot gives
                    // 1000 by 750, which fits; in a 1000x600 slot, 750 exceeds 600, so the size
                    // becomes 800 by 600.
                    width_page = rect_maxWidth;
                    height_page = rect_maxWidth / rate_scale;

                    if (rect_maxHeight < height_page)
                    {
                        height_page = rect_maxHeight;
                        width_page = height_page * rate_scale;

                        firstPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        firstPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        secondPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        secondPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        UnityEngine.Debug.Log($"가로 보다 세로가 짧거나 같을때  _width {width_page}  _height {height_page}");
                    }
                    else
                    {
                        firstPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        firstPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        secondPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        secondPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                        UnityEngine.Debug.Log($"가로 보다 세로가 짧거나 같을때  _width {width_page}  _height {height_page}");
                    }
                }

                UnityEngine.Debug.Log($"rectTfBookImageRect.rect.width {rectTfBookImageRect.rect.width} firstPageObj.imgPage01.width {firstPageObj.imgPage01.rectTransform.rect.width}");
                UnityEngine.Debug.Log($"rectTfBookImageRect.rect.height {rectTfBookImageRect.rect.height} firstPageObj.imgPage01.width {firstPageObj.imgPage01.rectTransform.rect.width}");
                UnityEngine.Debug.Log($"listPageData.Count {listPageData.Count} rate {rate_scale}");
            }
            else
            {
                float _width1 = 1200;   //아직 데이터 임포트 전임 뭔 사이즈가로로 나올지 알수 없기 때문에 가로 1200 세로 1440으로 박아놓음
                float _height1 = 1440;
                float rate_scale = _width1 / _height1;   //이 비율로 이북 배경의 크기를 만들어준다.

                // Before any page is loaded, the fixed 1200x1440 ratio of 0.8333 is used. The
                // branch compares the slot width with the raw 1200: a 1000-wide slot takes the
                // width fit, 1000 by 1200, and a slot 1200 or wider takes the height fit, so 720
                // high gives 600 by 720. Neither branch checks the other dimension.
                if(rect_maxWidth < _width1)
                {
                    height_page = rect_maxWidth / rate_scale;
                    width_page = rect_maxWidth;

                    firstPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                    firstPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                    secondPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                    secondPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                }
                else
                {
                    width_page = rect_maxHeight * rate_scale;
                    height_page = rect_maxHeight;

                    firstPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                    firstPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                    secondPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                    secondPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(width_page, height_page);
                }

                UnityEngine.Debug.Log($"rectTfBookImageRect.rect.height {rectTfBookImageRect.rect.height} firstPageObj.imgPage01.width {firstPageObj.imgPage01.rectTransform.rect.width}");
            }

            //단어장 버튼 위치 조정
            UnityEngine.Debug.Log($"currentPageIndex % pageCountOnScreen {currentPageIndex % pageCountOnScreen}");
            // Chooses which pages get their word boxes resized from the current page's place on
            // screen. With two pages, page 5 (5 % 2 = 1) refreshes pages 4 and 5, and page 4
            // (remainder 0) also refreshes 4 and 5. With one page, pageCountOnScreen - 1 is 0, so
            // every index takes this first branch and refreshes the page before it as well.
            if (currentPageIndex % pageCountOnScreen == (pageCountOnScreen - 1))
            {
                foreach (var pageData in listPageData)
                {
                    // Each match receives height_page, the fitted height from above; the break on
                    // the later page of the pair ends the scan.
                    if (pageData.pageIndex == currentPageIndex - 1)
                    {
                        pageData.RefleshWordBox(height_page);
                    }
                    else if (pageData.pageIndex == (currentPageIndex))
                    {
                        pageData.RefleshWordBox(height_page);
                        break;
                    }
                }
            }
            else if (currentPageIndex % pageCountOnScreen == 0)
            {
                foreach (var pageData in listPageData)
                {
                    if (pageData.pageIndex == (currentPageIndex))
                    {
                        pageData.RefleshWordBox(height_page);

                    }
                    else if (pageData.pageIndex == currentPageIndex + 1)
                    {
                        pageData.RefleshWordBox(height_page);
                        break;
                    }
                }
            }

            // The action box is hidden at alpha 0 and laid out again 0.1 s later by
            // RefleshWordActionBox. Invoke finds that method by its string name at run time, so
            // renaming it makes Unity log an error instead of calling it.
            if (goWordSaveSoundBox != null && goWordSaveSoundBox.activeSelf)
            {
                goWordSaveSoundBox.GetComponent<CanvasGroup>().alpha = 0;
                Invoke("RefleshWordActionBox", 0.1f);
            }
        }

        /// <summary>
        /// Same deferred relayout as the end of RefleshPageWordBox, with the delay chosen by the
        /// caller; nothing happens when the box is missing or inactive.
        /// </summary>
        public void RefleshWordActionBoxWithDelay(float delay = 0.1f)
        {
            if (goWordSaveSoundBox != null && goWordSaveSoundBox.activeSelf)
            {
                goWordSaveSoundBox.GetComponent<CanvasGroup>().alpha = 0;
                Invoke("RefleshWordActionBox", delay);
            }
        }

        /// <summary>
        /// Pins the box's top-right corner against the parent's bottom-right corner at a size of
        /// 160 by 77. For a 400x300 parent the anchored position is (-400/2 + 43, 300 + 77 - 9) =
        /// (-157, 368): the right edge sits 157 left of the parent's right edge, and the box spans
        /// 291 to 368 above the parent's bottom, overlapping its top by 9.
        /// </summary>
        private void RefleshWordActionBox() {
            UnityEngine.Debug.Log($"RefleshWordActionBox");
            if (goWordSaveSoundBox != null && goWordSaveSoundBox.activeSelf)
            {
                GameObject actionBox = goWordSaveSoundBox;
                RectTransform parentRectTransform = actionBox.transform.parent.GetComponent<RectTransform>();

                actionBox.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);
                actionBox.GetComponent<RectTransform>().anchorMin = new Vector2(1, 0);
                actionBox.GetComponent<RectTransform>().pivot = new Vector2(1, 1);
                actionBox.GetComponent<RectTransform>().sizeDelta = new Vector2(160, 77);

                actionBox.GetComponent<RectTransform>().anchoredPosition = new Vector2(-parentRectTransform.rect.width / 2f + 43f, parentRectTransform.rect.height + actionBox.GetComponent<RectTransform>().rect.height - 9f);

                goWordSaveSoundBox.GetComponent<CanvasGroup>().alpha = 1;
                // overrideSorting needs a Canvas on the box; with it set, the box sorts by its own
                // canvas rather than the parent's.
                goWordSaveSoundBox.GetComponent<Canvas>().overrideSorting = true;
            }
        }

        /// <summary>
        /// Shows the close hint for 3 seconds and then hides it; ClickMenuOnOff keeps the handle in
        /// coShowGuideMenuOnOff so it can stop the timer early.
        /// </summary>
        IEnumerator CoShowGuideMenuClose()
        {
            uiViewGuideMenuClose.SetActive(true);
            yield return new WaitForSeconds(3.0f);
            uiViewGuideMenuClose.SetActive(false);
        }

        IEnumerator CoShowGuideMenuShow()
        {
            uiViewGuideMenuShow.SetActive(true);
            yield return new WaitForSeconds(3.0f);
            uiViewGuideMenuShow.SetActive(false);
        }

        /// <summary>
        /// 가이드 메뉴 표시
        /// </summary>
        /// <param name="_bEnable"></param>
        private void EnableGuideMenu(bool _bEnable)
        {
            // Applies _bEnable to the common guide list and then to either the PC list or the
            // mobile list; phones and tablets both take the mobile list.
            foreach (var obj in uiViewGuide)
            {
                obj.gameObject.SetActive(true);
                if (_bEnable)
                {
                    obj.SetActive(true);
                }
                else
                {
                    obj.SetActive(false);
                }
            }

            if ((!AppManager.Instance.bIsMobilePhone && !AppManager.Instance.bIsMobileTablet))
            {
                foreach (var obj in uiViewGuidePC)
                {
                    obj.gameObject.SetActive(true);
                    if (_bEnable)
                    {
                        obj.SetActive(true);
                    }
                    else
                    {
                        obj.SetActive(false);
                    }
                }
            }
            else
            {
                foreach (var obj in uiViewGuideMoblie)
                {
                    obj.gameObject.SetActive(true);
                    if (_bEnable)
                    {
                        obj.SetActive(true);
                    }
                    else
                    {
                        obj.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// 가이드 메뉴 표시
        /// </summary>
        /// <param name="_bEnable"></param>
        /// <returns></returns>
        private IEnumerator CoEnableGuideMenu(bool _bEnable)
        {
            // Does the same work as EnableGuideMenu spread over frames, waiting one frame before
            // starting and one before each object. Only bIsMobilePhone picks the mobile list here,
            // so a tablet takes the PC list.
            yield return null;
            foreach (var obj in uiViewGuide)
            {
                yield return null;
                if (_bEnable)
                {
                    obj.SetActive(true);
                }
                else
                {
                    obj.SetActive(false);
                }
            }

            if (!AppManager.Instance.bIsMobilePhone)
            {
                foreach (var obj in uiViewGuidePC)
                {
                    yield return null;
                    if (_bEnable)
                    {
                        obj.SetActive(true);
                    }
                    else
                    {
                        obj.SetActive(false);
                    }
                }
            }
            else
            {
                foreach (var obj in uiViewGuideMoblie)
                {
                    yield return null;
                    if (_bEnable)
                    {
                        obj.SetActive(true);
                    }
                    else
                    {
                        obj.SetActive(false);
                    }
                }
            }
        }

        IEnumerator CoInitEbookGuide()
        {
            UnityEngine.Debug.Log($"CoInitEbookGuide");
            // Hides every guide, waits half a second, then shows the viewer and opens the menu
            // bars. Auto-play comes from the int pref bIsAutoPlay, where 1 means on and any other
            // value means off; the audio speed index defaults to 1 when no pref is stored.
            EnableGuideMenu(false);

            yield return new WaitForSeconds(0.5f);
            canvasGroupEbookViewer.alpha = 1;

            ShowTopDownMenu(true);

            int nIsAutoPlay = PlayerPrefs.GetInt("bIsAutoPlay", 0);
            bIsAutoPlay = nIsAutoPlay == 1 ? true : false;
            objBtnToggleAutoPlayOn.SetActive(bIsAutoPlay);
            objBtnToggleAutoPlayOff.SetActive(!bIsAutoPlay);

            int nIndex = PlayerPrefs.GetInt("Ebook_AudioSpeedIndex", 1);
            objToggleSpeed.GetComponent<ToggleAudioSpeed>().ClickToggleSpeed(nIndex);
        }

        /// <summary>
        /// 탑다운, 버텀업 메뉴 켜고 끄기
        /// </summary>
        public void ClickMenuOnOff()
        {
            // Does nothing while bIsLockMenuOnOff is set.
            if (bIsLockMenuOnOff)
                return;

            // ShowTopDownMenu updates bIsShowMenu, so the branch below sees the new state: an
            // opened menu gets the close hint and a closed one gets the show hint.
            ShowTopDownMenu(!this.bIsShowMenu);

            //메뉴 상단 가이드 표시
            if (bIsShowMenu)
            {
                // A previous hint coroutine is stopped before its 3-second timer ends, so its late
                // SetActive(false) cannot hide the hint started here. When opening, old hints are
                // hidden only if such a coroutine exists; when closing, they are hidden every
                // time.
                if (coShowGuideMenuOnOff != null)
                {
                    StopCoroutine(coShowGuideMenuOnOff);

                    if (uiViewGuideMenuShow != null)
                    {
                        if (uiViewGuideMenuShow.gameObject.activeSelf)
                            uiViewGuideMenuShow.SetActive(false);
                    }

                    if (uiViewGuideMenuClose != null)
                    {
                        if (uiViewGuideMenuClose.gameObject.activeSelf)
                            uiViewGuideMenuClose.SetActive(false);
                    }
                }

                coShowGuideMenuOnOff = StartCoroutine(CoShowGuideMenuClose());
            }
            else
            {
                if (coShowGuideMenuOnOff != null)
                {
                    StopCoroutine(coShowGuideMenuOnOff);
                }

                if (uiViewGuideMenuShow != null)
                {
                    if (uiViewGuideMenuShow.gameObject.activeSelf)
                        uiViewGuideMenuShow.SetActive(false);
                }

                if (uiViewGuideMenuClose != null)
                {
                    if (uiViewGuideMenuClose.gameObject.activeSelf)
                        uiViewGuideMenuClose.SetActive(false);
                }

                coShowGuideMenuOnOff = StartCoroutine(CoShowGuideMenuShow());
            }
        }
    }
}
