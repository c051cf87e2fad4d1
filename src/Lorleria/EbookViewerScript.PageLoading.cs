/*
 * Loads ebook pages into a cache and serves that cache to audio playback, sentence highlighting
 * and page display. CoCashingPageDatas takes page indices from the front of listCashingPageIndex.
 * For each page it builds an EbookPageDataObject with an audio clip, a decrypted page image and
 * any overlay, vocabulary and translation data, and appends it to listPageData. StartAudioLoading,
 * StartImage01Loading and StartImage02Loading look a page up in listPageData. When the page is not
 * there yet, they start CoLoadingAudio or CoLoadingSprite, which wait for the cache. CoSoundText
 * lights up the sentence under thisAudioSource.time, and PlaySoundText plays a single time range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorleria.Http;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Linq;
using TMPro;
using Cysharp.Threading.Tasks;
using Spine.Unity;
using Spine;
using Event = Spine.Event;


namespace Lorleria
{
	public partial class EbookViewerScript : MonoBehaviour
	{
        /// <summary>
        /// Works one index per pass, yielding between the audio, image and data steps so the load
        /// is spread over frames. When the queue runs dry it hides objBookLoading, runs GC.Collect,
        /// clears bIsDataCashing and calls SetSizeSideButton. CoLoadingSprite waits on that flag,
        /// so its image only appears after this whole pass ends.
        /// </summary>
        IEnumerator CoCashingPageDatas()
        {
            Debug.Log(string.Format("CoCashingPageDatas {0}" , listCashingPageIndex.Count));

            while (true)
            {
                // If the queue is empty on entry, the cleanup runs at once and nothing is loaded.
                if (listCashingPageIndex.Count <= 0)
                {
                    objBookLoading.SetActive(false);
                    GC.Collect();
                    bIsDataCashing = false;

                    Debug.Log("CoCashingPageDatas break ");
                    SetSizeSideButton();

                    yield break;
                }

                // Indices come off the front, so pages load in the order they were queued.
                int _curPageIndex = listCashingPageIndex[0];
                listCashingPageIndex.RemoveAt(0);

                // A page already in listPageData is skipped, so a duplicate index costs only this
                // scan.
                bool _bIsExistData = false;
                foreach (var _page in listPageData)
                {
                    if (_page.pageIndex == _curPageIndex)
                    {
                        _bIsExistData = true;
                        break;
                    }
                }

                if (_bIsExistData == false)
                {
                    EbookPageDataObject _newItem = new EbookPageDataObject();
                    _newItem.pageIndex = _curPageIndex;
                    _newItem.ebookViewerScript = this;

                    int indexPage01 = -1;
                    int indexPage02 = -1;

                    // An index past the end of booksXao.Book.Pages adds nothing to listPageData,
                    // and the index is dropped.
                    if (_curPageIndex < booksXao.Book.Pages.Count)
                    {
                        var page = booksXao.Book.Pages[_curPageIndex];

                        //LoadAudio
                        string _path = string.Format("{0}{1}", m_sResourcePath, page.AudioPath);
                        Debug.Log("LoadMp3 AudioPath " + page.AudioPath);
                        // A page without an audio path gets the emptyAudioClip resource named
                        // "PageEmpty". That name never equals "Page" plus an index, so
                        // StartAudioLoading's quick path never matches these pages and they always
                        // go through the cache lookup.
                        if (string.IsNullOrEmpty(page.AudioPath))
                        {
                            Debug.Log("LoadMp3 AudioPath Empty " + page.AudioPath);
                            AudioClip _emptyAudioClip = Resources.Load("emptyAudioClip") as AudioClip;
                            _emptyAudioClip.name = "PageEmpty";
                            _newItem.pageAudioClip = _emptyAudioClip;
                            Debug.Log("LoadMp3 Make Empty Sound " + _emptyAudioClip.name);
                        }
                        else
                        {
                            if (_path.Contains("://") == false && _path.Contains(":///") == false)
                            {
                                _path = "file://" + _path;
                            }

                            Debug.Log("LoadMp3 url " + _path);

                            // The file is decoded as MPEG audio. The request is disposed by
                            // explicit calls at the end of the block as well as by the using
                            // statement.
                            using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip(_path, AudioType.MPEG))
                            {
                                Debug.Log("GetAudioClip url " + _path);
                                // The coroutine pauses here until the download ends. Until the
                                // item is appended below, other code will not find this page in
                                // listPageData.
                                yield return uwr.SendWebRequest();
                                
                                // On a network or HTTP error the page still gets a non-null clip,
                                // so playback code always finds something to assign.
                                if (uwr.isNetworkError || uwr.isHttpError)
                                {
                                    Debug.Log("Error  SendWebRequest ");
                                    Debug.Log("Error " + uwr.error);

                                    AudioClip _emptyAudioClip = Resources.Load("emptyAudioClip") as AudioClip;
                                    // Resources.Load hands back the same asset each time, so this
                                    // renames the one shared clip to match the last failing page.
                                    _emptyAudioClip.name = "Page" + _curPageIndex.ToString();
                                    _newItem.pageAudioClip = _emptyAudioClip;
                                }
                                else
                                {
                                    // The "Page{n}" name is what StartAudioLoading compares
                                    // against to tell that this page's clip is already in
                                    // thisAudioSource.
                                    AudioClip _loadTex = DownloadHandlerAudioClip.GetContent(uwr);
                                    _loadTex.name = "Page" + _curPageIndex.ToString();
                                    _newItem.pageAudioClip = _loadTex;
                                }

                                uwr.downloadHandler.Dispose();
                                uwr.Dispose();
                            }
                        }

                        // Waits one frame between the audio step and the image step.
                        yield return null;

                        //LoadImage
                        _path = string.Format("{0}{1}", m_sResourcePath, page.ImagePath);
                        Debug.Log("LoadImage url " + _path);
                        // Uses the same scheme rule as the audio path.
                        if (_path.Contains("://") == false && _path.Contains(":///") == false)
                        {
                            _path = string.Format("file://{0}", _path);
                        }

                        using (
                            UnityWebRequest uwr =
                                UnityWebRequest.Get(_path))
                        {
                            yield return uwr.SendWebRequest();

                            //이미지 로딩
                            if (string.IsNullOrEmpty(uwr.error))
                            {

                                // A texture already on the item is destroyed before it is
                                // replaced, so it is not left behind.
                                if(_newItem.tempTexture2D)
                                {
                                    Destroy(_newItem.tempTexture2D);                                    
                                }

                                // The image file is text. It is decrypted with encKey through
                                // AES256Cipher.AES_decrypt, and the result is Base64 text that
                                // becomes the image bytes.
                                string decodeString = AES256Cipher.AES_decrypt(uwr.downloadHandler.text, encKey);
                                Debug.Log("decodeString " + decodeString);

                                var decodeResult = System.Convert.FromBase64String(decodeString);
                                
                                // The 2x2 size is a placeholder; LoadImage resizes the texture to
                                // the decoded image.
                                _newItem.tempTexture2D = new Texture2D(2, 2);
                                _newItem.tempTexture2D.LoadImage(decodeResult);                                
                                _newItem.pageSprite = _newItem.tempTexture2D.SpriteFromTexture2D();
                                _newItem.pageSprite.name = "Page" + _curPageIndex.ToString();
                                // Keeps the pixel size of the source image on the page item.
                                _newItem.orignWidth = _newItem.pageSprite.texture.width;
                                _newItem.orignHeight = _newItem.pageSprite.texture.height;
                            }
                            else
                            {
                                // On a request error the item is still added, but without a sprite
                                // or texture.
                                Debug.Log(uwr.error);
                            }
                            
                            uwr.downloadHandler.Dispose();
                            uwr.Dispose();
                        }

                        yield return null;

                        #region PageData overlay
                        // Overlay pages are matched by pageNumber equal to the page index as it
                        // stands. Vocabulary is looked up only when an overlay page exists, and
                        // null is passed when no vocabulary page matches.
                        indexPage01 = _curPageIndex;
                        indexPage02 = _overlayDao.pageList.FindIndex(delegate (OverlayPageDao p)
                        {
                            return p.pageNumber == indexPage01;
                        });

                        if (indexPage02 != -1)
                        {
                            int indexPage04 = _vocabularyDao.pageList.FindIndex(delegate (VocabularyPageDao p)
                            {
                                return p.pageNumber == indexPage01;
                            });

                            Debug.Log(string.Format("_overlay Data _curPageIndex {0}", indexPage02));
                            _newItem.ParsePageData(_overlayDao.pageList[indexPage02], (indexPage04 != -1 ? _vocabularyDao.pageList[indexPage04] : null));
                        }
                        #endregion 

                        #region PageData translate
                        // Translation pages are matched the same way. RefleshTranslateData runs
                        // after every page load, whether or not a translation page matched.
                        int indexPageTranslate = _curPageIndex;
                        int idxTranslate = _translateDao.pageList.FindIndex(delegate (TranslatePageDao p)
                        {
                            return p.pageNumber == indexPageTranslate;
                        });

                        if (idxTranslate != -1)
                        {
                            Debug.Log(string.Format("_translate Data _curPageIndex {0}", idxTranslate));
                            _newItem.ParsePageDataTranslate(_translateDao.pageList[idxTranslate]);                                        
                        }
                        RefleshTranslateData();
                        #endregion

                        // listPageData is in load order, not page order, so every lookup scans by
                        // pageIndex.
                        listPageData.Add(_newItem);

                        // Counted once for each page actually added to the cache.
                        AddLoadObjectCnt();
                        
                        yield return null;
                    }

                    Debug.Log(string.Format("listCashingPageIndex Count {0}", listCashingPageIndex.Count));
                    // Leaving the loop here falls through to the same cleanup as the empty-queue
                    // exit above.
                    if (listCashingPageIndex.Count <= 0)
                    {
                        break;
                    }
                }
            }

            // Reached only through the break above. It repeats the empty-queue cleanup so the flag
            // and loading UI are reset.
            objBookLoading.SetActive(false);
            GC.Collect();
            bIsDataCashing = false;

            Debug.Log("CoCashingPageDatas break ");
            SetSizeSideButton();
        }
        
        
        /// <summary>
        /// Makes sure thisAudioSource holds the clip for _pageIndex, then calls the completion
        /// handler that matches _type; None calls none. If the clip named "Page{n}" is already
        /// loaded, it only calls the handler, leaving the playback time and highlighting as they
        /// are. A cached page gets its clip set, highlighting restarted, the handler called and its
        /// word boxes refreshed. An uncached page is left to CoLoadingAudio.
        /// </summary>
        void StartAudioLoading(int _pageIndex, eAudioLoading _type = eAudioLoading.None)
        {
            Debug.Log(string.Format("StartAudioLoading _pageIndex {0} ", _pageIndex));
            // Matching is by clip name, which CoCashingPageDatas sets to "Page" plus the index.
            if (thisAudioSource.clip != null && thisAudioSource.clip.name.Equals("Page" + _pageIndex.ToString()))
            {
                if (_type == eAudioLoading.PageSlider)
                    PageSliderAudioLoadDone();
                else if (_type == eAudioLoading.EndAudioCheck)
                    EndPagaAudioLoadDone();
                else if (_type == eAudioLoading.ChangeAudioTimeBackward)
                    ChangeAudioTimeBackwardLoadDone();
                else if (_type == eAudioLoading.ChangeAudioTimeForward)
                    ChangeAudioTimeForwardLoadDone();
                else if (_type == eAudioLoading.ClickPlayAudio)
                    ClickPlayAudioLoadDone();

                return;
            }

            bool _bIsExistData = false;
            foreach (var _page in listPageData)
            {
                if (_page.pageIndex == _pageIndex)
                {
                    thisAudioSource.clip = _page.pageAudioClip;

                    // Stops the old page's highlighting before curSoundTextPageItem changes, so
                    // StopSoundText clears the previous page's boxes.
                    StopSoundText();
                    curSoundTextPageItem = _page;
                    StartSoundText();

                    _bIsExistData = true;
                    if (_type == eAudioLoading.PageSlider)
                        PageSliderAudioLoadDone();
                    else if (_type == eAudioLoading.EndAudioCheck)
                        EndPagaAudioLoadDone();
                    else if (_type == eAudioLoading.ChangeAudioTimeBackward)
                        ChangeAudioTimeBackwardLoadDone();
                    else if (_type == eAudioLoading.ChangeAudioTimeForward)
                        ChangeAudioTimeForwardLoadDone();
                    else if (_type == eAudioLoading.ClickPlayAudio)
                        ClickPlayAudioLoadDone();

                    // Runs after the handler. It moves playback to the start of the page's last
                    // sentence and needs at least one sentence. For example, with sentences
                    // starting at 0, 3.2 and 7.5, time becomes 7.5.
                    if (_type == eAudioLoading.ChangeAudioTimeBackward)
                    {
                        int idxSentence = curSoundTextPageItem.sentenceList.Count - 1;
                        thisAudioSource.time = curSoundTextPageItem.sentenceList[idxSentence].startTime;
                    }

                    RefleshPageWordBox();

                    break;
                }
            }

            
            // The page is not cached yet, so waiting is handed to a coroutine.
            if (_bIsExistData == false)
            {
                Debug.Log("<color=red>StartAudioLoading _bIsExistData " + _bIsExistData.ToString() + "</color>");
                StartCoroutine(CoLoadingAudio(_pageIndex, _type));
            }
        }

        /// <summary>
        /// Polls each frame until CoCashingPageDatas has added the page, and keeps polling for as
        /// long as it is missing. It then does what the cached branch of StartAudioLoading does,
        /// without the backward time jump or the word box refresh, and finally hides the spinner.
        /// </summary>
        IEnumerator CoLoadingAudio(int _pageIndex, eAudioLoading _type = eAudioLoading.None)
        {
            while (!listPageData.Any(page => page.pageIndex == _pageIndex))
            {
                yield return null;
            }

            foreach (var _page in listPageData)
            {
                if (_page.pageIndex == _pageIndex)
                {
                    thisAudioSource.clip = _page.pageAudioClip;

                    StopSoundText();
                    curSoundTextPageItem = _page;
                    StartSoundText();

                    if (_type == eAudioLoading.PageSlider)
                        PageSliderAudioLoadDone();
                    else if (_type == eAudioLoading.EndAudioCheck)
                        EndPagaAudioLoadDone();
                    else if (_type == eAudioLoading.ChangeAudioTimeBackward)
                        ChangeAudioTimeBackwardLoadDone();
                    else if (_type == eAudioLoading.ChangeAudioTimeForward)
                        ChangeAudioTimeForwardLoadDone();
                    else if (_type == eAudioLoading.ClickPlayAudio)
                        ClickPlayAudioLoadDone();

                    break;
                }
            }

            // Runs only after the clip has been applied and the handler called.
            AppManager.Instance.EnableSpinnerUI(false);
        }


        /// <summary>
        /// Resets the fill of every sentence box on the current page to 0 and stops CoSoundText.
        /// With no current page, or a page without word boxes, it returns early and the coroutine
        /// is not stopped here.
        /// </summary>
        public void StopSoundText()
        {
            if (curSoundTextPageItem == null)
                return;

            EbookPageDataObject _item = curSoundTextPageItem;
            Debug.Log(string.Format("StopSoundText pageIndex {0}", _item.pageIndex));

            if (_item.wordBoxDatas == null || _item.wordBoxDatas.Count == 0)
            {
                return;
            }

            for (int i = 0; i < _item.sentenceList.Count; i++)
            {
                foreach (var rectItem in _item.sentenceList[i].rectList)
                {
                    if (rectItem != null && rectItem.imgBox != null)
                    {
                        rectItem.imgBox.fillAmount = 0f;
                    }
                }
            }

            // The string form stops only coroutines started by name, which StartSoundText does.
            StopCoroutine("CoSoundText");
        }
        
        /// <summary>
        /// Starts by name so that the string-based StopCoroutine calls can find and stop this
        /// coroutine.
        /// </summary>
        public void StartSoundText()
        {
            StopCoroutine("CoSoundText");
            StartCoroutine("CoSoundText");
        }

        /// <summary>
        /// Runs until stopped. It works on a snapshot of curSoundTextPageItem and exits at once if
        /// that page has no word boxes. On each frame while audio plays, it finds the sentence
        /// whose time span holds the current time, fills that sentence's boxes, waits until the
        /// time leaves the span, clears the boxes and scans again.
        /// </summary>
        private IEnumerator CoSoundText()
        {
            while (curSoundTextPageItem == null)
            {
                yield return null;
            }

            var _item = curSoundTextPageItem;


            if (_item.wordBoxDatas == null || _item.wordBoxDatas.Count == 0)
            {
                yield break;
            }

            int wordIndex = 0;
            int idxSentence = 0;
            // The clip length is read once at the start; the loop below ends only when the time
            // passes it.
            var length = thisAudioSource.clip.length;

            var wordTime = _item.wordBoxDatas[wordIndex];

            // Word boxes are scaled to the current height of the first page image.
            var height = GetCurrentPageObject().imgPage01.transform.transform.GetComponent<RectTransform>().rect.height;
            _item.RefleshWordBox(height);

            foreach (var _sentence in _item.sentenceList)
            {
                _sentence.bIsSoundEnd = false;
            }

         

            while (true)
            {
                // While playback is paused, nothing is scanned and the boxes stay as they are.
                var isPlaying = thisAudioSource.isPlaying;
                if (isPlaying)
                {
                    var soundTime = thisAudioSource.time;

                    // The only exit besides being stopped by name.
                    if (soundTime > length)
                    {
                        break;
                    }

                    for (int i = 0; i < _item.sentenceList.Count; i++)
                    {
                        // Both bounds are strict, and nothing lights while bIsTextHighlight is
                        // false. For a sentence from 2.0 to 4.5, a time of 3.1 matches, but 2.0 or
                        // 4.5 matches nothing.
                        if (bIsTextHighlight == true && soundTime > _item.sentenceList[i].startTime && soundTime < _item.sentenceList[i].endTime)
                        {
                            idxSentence = i;

                            foreach (var rectItem in _item.sentenceList[idxSentence].rectList)
                            {
                                if (rectItem != null && rectItem.imgBox != null)
                                {
                                    rectItem.imgBox.fillAmount = 1f;
                                }
                            }

                            var endTime = _item.sentenceList[idxSentence].endTime;
                            var curTime = soundTime;
                            var startTime = _item.sentenceList[idxSentence].startTime;

                            var sentence = _item.sentenceList[idxSentence].sentence;
                            Debug.Log(string.Format("sentenceList sentence {0} startTime {1} curTime {2} endTime {3}", sentence, startTime, curTime, endTime));
                            // soundTime is updated only while playing. While paused or stopped,
                            // this loop keeps waiting and the sentence stays lit until playback
                            // resumes or StopSoundText ends the coroutine.
                            while (soundTime < endTime && soundTime > startTime)
                            {
                                if (thisAudioSource.isPlaying == true)
                                    soundTime = thisAudioSource.time;
                                yield return null;
                            }

                            foreach (var rectItem in _item.sentenceList[idxSentence].rectList)
                            {
                                if (rectItem != null && rectItem.imgBox != null)
                                {
                                    rectItem.imgBox.fillAmount = 0f;
                                }
                            }
                            Debug.Log(string.Format("sentenceList sentence {0} startTime {1} curTime {2} endTime {3}", sentence, startTime, curTime, endTime));
                            // Leaves the scan so the next frame starts again from the first
                            // sentence.
                            break;
                        }
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Plays _clip from _startTiem, and CoPlaySoundText stops it after _endTime. A null clip
        /// does nothing, and _onComplete is not called in that case.
        /// </summary>
        public void PlaySoundText(AudioClip _clip, float _startTiem , float _endTime , Action _onComplete = null)
        {
            if (_clip == null)
                return;

            thisAudioSource.Stop();
            thisAudioSource.clip = _clip;

            thisAudioSource.time = _startTiem;
            thisAudioSource.Play();

            StartCoroutine(CoPlaySoundText(_clip, _startTiem, _endTime, _onComplete));
        }

        /// <summary>
        /// Checks once per frame, so playback can run up to a frame past _endTime before it stops.
        /// For a range of 1.0 to 2.5, the stop comes on the first frame whose time is over 2.5. If
        /// playback ends any other way, the loop also exits and _onComplete still runs.
        /// </summary>
        private IEnumerator CoPlaySoundText(AudioClip _clip, float _startTiem, float _endTime, Action _onComplete = null)
        {            
            var length = _clip.length;

            while (thisAudioSource.isPlaying)
            {
                var soundTime = thisAudioSource.time;

                // Ends the watch without calling Stop, since the time is already past the clip's
                // end.
                if (soundTime > length)
                {
                    break;
                }

                if(soundTime > _endTime)
                {
                    thisAudioSource.Stop();
                    break;
                }                    

                yield return null;
            }

            if(_onComplete != null)
            {
                _onComplete();
            }
        }


        /// <summary>
        /// Clears what earlier loads left under imgPage01, then shows the cached page. A page other
        /// than 0 whose average colour CompareRGB matches to (255,255,255,0) is re-fetched through
        /// CoReloadingSprite. Otherwise the sprite is set and sized to fit. Word boxes are then
        /// built as children, and an uncached page is handed to CoLoadingSprite.
        /// </summary>
        void StartImage01Loading(EbookPageObject curPageObj , int _pageIndex)
        {
            Debug.Log("<color=red>StartImage01Loading _pageIndex " + _pageIndex.ToString() + "</color>");

            if (curPageObj.imgPage01.transform.childCount != 0)
            {
                // RawImage components are removed at once. The child objects themselves are
                // destroyed by the reverse loop below, and Destroy only takes effect at the end of
                // the frame, so childCount does not shrink while that loop runs.
                for (int i = 0; i < curPageObj.imgPage01.transform.childCount; i++)
                {
                    if (curPageObj.imgPage01.transform.GetChild(i).GetComponent<RawImage>() != null)
                    {
                        DestroyImmediate(curPageObj.imgPage01.transform.GetChild(i).GetComponent<RawImage>(), true);
                    }
                }

                for (int i = curPageObj.imgPage01.transform.childCount - 1; i >= 0; i--)
                {
                    Destroy(curPageObj.imgPage01.transform.GetChild(i).gameObject);
                }
            }


            bool _bIsExistData = false;

            foreach (var _page in listPageData)
            {
                if (_page.pageIndex == _pageIndex)
                {
                    bool isUseColor = false;

                    // Page 0 always takes the direct sprite path.
                    if (_pageIndex != 0)
                    {
                        var _PageColor = _page.tempTexture2D.AverageColorFromTexture();
                        Debug.LogFormat("_PageColor {0} {1}",_pageIndex.ToString(),_PageColor);
                        // On a match, the sizing block below is skipped; CoReloadingSprite sets
                        // the sprite but not sizeDelta.
                        if (TMPro_ExtensionMethods.CompareRGB(_PageColor, new Color32(255, 255, 255, 0)))
                        {
                            isUseColor = true;
                            StartCoroutine(CoReloadingSprite(_page, curPageObj.imgPage01));
                            if (curPageObj.bIsMobile == false)
                            {
                                curPageObj.imgVerticalPage01.enabled = true;
                                StartCoroutine(CoReloadingSprite(_page, curPageObj.imgVerticalPage01));
                            }
                        }
                    }


                    if (isUseColor == false)
                    {
                        curPageObj.imgPage01.enabled = true;
                        curPageObj.imgPage01.overrideSprite = _page.pageSprite;

                        // The page gets the whole area with one page per screen, or half its width
                        // with two. For example, a 1600x900 area showing two pages gives 800x900.
                        var maxWidth = (pageCountOnScreen == 1) ? rectTfBookImageRect.rect.width : rectTfBookImageRect.rect.width * 0.5f;
                        var maxHeight = rectTfBookImageRect.rect.height;

                        Debug.Log(string.Format(" _maxWidth {0}  _maxHeight {1} ", maxWidth, maxHeight));

                        var imgWidth = _page.pageSprite.texture.width;
                        var imgHeight = _page.pageSprite.texture.height;

                        Debug.Log(string.Format(" _imgWidth {0}  _imgHeight {1} ", imgWidth, imgHeight));

                        float ratio = imgWidth / (float)imgHeight;
                        float _width = maxWidth;
                        float _height = maxHeight;

                        // For an image taller than wide, portrait mode fits the width first and
                        // landscape mode fits the height first. If the width reaches maxWidth, the
                        // image is refit to the width and then to the height if it overflows. For
                        // 600x900 (ratio 0.667) into 800x900, landscape gives 600x900. Portrait
                        // gives 800x1200, which is then fit to 600x900.
                        if (ratio < 1)
                        {
                            if (AppManager.Instance.bIsPortraitMode == true)
                            {
                                _width = maxWidth;
                                _height = _width / ratio;
                            }
                            else
                            {
                                _width = maxHeight * ratio;
                                _height = maxHeight;
                            }
                            //가로 보다 세로가 길때
                            if (maxWidth <= _width)
                            {
                                _width = maxWidth;
                                _height = _width / ratio;

                                if (maxHeight <= _height)
                                {
                                    _width = maxHeight * ratio;
                                    _height = maxHeight;
                                }

                                Debug.Log(string.Format("가로 보다 세로가 길때  _width {0}  _height {1}", _width, _height));
                            }
                        }
                        else
                        {
                            //가로 보다 세로가 같거나 짧을때
                            _width = maxWidth;
                            // For an image at least as wide as tall, it fits to the width, then
                            // clamps to the height. For 1200x800 (ratio 1.5) into 800x900, the
                            // result is 800x533.3, which already fits.
                            _height = maxWidth / ratio;

                            if (maxHeight < _height)
                            {
                                _height = maxHeight;
                                _width = _height * ratio;
                                Debug.Log(string.Format("가로 보다 세로가 짧거나 같을때  _width {0}  _height {1}", _width, _height));
                            }
                        }

                        // Only imgPage01 is sized here; the vertical image gets the sprite but not
                        // this size.
                        curPageObj.imgPage01.rectTransform.sizeDelta = new Vector2(_width, _height);

                        if (curPageObj.bIsMobile == false)
                        {
                            curPageObj.imgVerticalPage01.enabled = true;
                            curPageObj.imgVerticalPage01.overrideSprite = _page.pageSprite;
                        }
                    }
                    

                    // Boxes are built after sizing so they are placed inside the final image rect.
                    // ebookViewerScript is set again before CoMakeImageBox runs.
                    if (_page.wordBoxDatas != null)
                    {
                        _page.ebookViewerScript = this;
                        StartCoroutine(_page.CoMakeImageBox(curPageObj.imgPage01.transform));
                    }

                    _bIsExistData = true;
                    break;
                }
            }

            // The page is not cached yet. The sprite is applied after CoCashingPageDatas finishes.
            if (_bIsExistData == false)
            {
                Debug.Log("<color=red>StartImage01Loading _bIsExistData " + _bIsExistData.ToString() + "</color>");

                StartCoroutine(CoLoadingSprite(curPageObj.imgPage01, _pageIndex));

                if (curPageObj.bIsMobile == false)
                {
                    curPageObj.imgVerticalPage01.enabled = true;
                    StartCoroutine(CoLoadingSprite(curPageObj.imgVerticalPage01, _pageIndex));
                }
            }
        }

        /// <summary>
        /// Works like StartImage01Loading for imgPage02, with two differences. The colour check
        /// also needs tempTexture2D to be non-null. An image taller than wide always fits to the
        /// height first and is refit to the width only when strictly wider than maxWidth, with no
        /// portrait-mode branch and no second height clamp. For 600x900 into 400x900, the width 600
        /// exceeds 400, giving 400x600.
        /// </summary>
        void StartImage02Loading(EbookPageObject curPageObj, int _pageIndex)
        {
            Debug.Log("<color=red>StartImage02Loading _pageIndex " + _pageIndex.ToString() + "</color>");

            if (curPageObj.imgPage02.transform.childCount != 0)
            {
                for (int i = 0; i < curPageObj.imgPage02.transform.childCount; i++)
                {
                    if (curPageObj.imgPage02.transform.GetChild(i).GetComponent<RawImage>() != null)
                    {
                        DestroyImmediate(curPageObj.imgPage02.transform.GetChild(i).GetComponent<RawImage>(), true);
                    }
                }

                for (int i = curPageObj.imgPage02.transform.childCount - 1; i >= 0; i--)
                {
                    Destroy(curPageObj.imgPage02.transform.GetChild(i).gameObject);
                }
            }

            bool _bIsExistData = false;

            foreach (var _page in listPageData)
            {
                if (_page.pageIndex == _pageIndex)
                {
                    bool isUseColor = false;
                    if(_pageIndex != 0 && _page.tempTexture2D != null)
                    {
                        var _PageColor = _page.tempTexture2D.AverageColorFromTexture();
                        Debug.LogFormat("_PageColor {0} {1}", _pageIndex.ToString(), _PageColor);
                        if (TMPro_ExtensionMethods.CompareRGB(_PageColor, new Color32(255, 255, 255, 0)))
                        {
                            isUseColor = true;

                            StartCoroutine(CoReloadingSprite(_page, curPageObj.imgPage02));
                            if (curPageObj.bIsMobile == false)
                            {
                                curPageObj.imgVerticalPage02.enabled = true;
                                StartCoroutine(CoReloadingSprite(_page, curPageObj.imgVerticalPage02));
                            }
                        }
                    }

                    

                    if (isUseColor == false)
                    {
                        {
                            curPageObj.imgPage02.enabled = true;
                            curPageObj.imgPage02.overrideSprite = _page.pageSprite;

                            // The same area split as for imgPage01: the full width with one page
                            // per screen, half with two.
                            var maxWidth = (pageCountOnScreen == 1) ? rectTfBookImageRect.rect.width : rectTfBookImageRect.rect.width * 0.5f;
                            var maxHeight = rectTfBookImageRect.rect.height;

                            var imgWidth = _page.pageSprite.texture.width;
                            var imgHeight = _page.pageSprite.texture.height;

                            float ratio = imgWidth / (float)imgHeight;

                            if (ratio < 1)
                            {
                                float _width = maxHeight * ratio;
                                float _height = maxHeight;

                                //가로 보다 세로가 길때
                                if (maxWidth < _width)
                                {
                                    _width = maxWidth;
                                    _height = _width / ratio;

                                    Debug.Log(string.Format("가로 보다 세로가 길때  _width {0}  _height {1}", _width, _height));
                                }

                                
                                curPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(_width, _height);
                            }
                            else
                            {
                                //가로 보다 세로가 짧거나 같을때
                                float _width = maxWidth;
                                float _height = maxWidth / ratio;

                                // The height clamp applies only to images at least as wide as
                                // tall; the portrait-shaped branch above can end taller than
                                // maxHeight.
                                if (maxHeight < _height)
                                {
                                    _height = maxHeight;
                                    _width = _height * ratio;
                                    Debug.Log(string.Format("가로 보다 세로가 짧거나 같을때  _width {0}  _height {1}", _width, _height));
                                }

                                
                                curPageObj.imgPage02.rectTransform.sizeDelta = new Vector2(_width, _height);
                            }

                            if (curPageObj.bIsMobile == false)
                            {
                                curPageObj.imgVerticalPage02.enabled = true;
                                curPageObj.imgVerticalPage02.overrideSprite = _page.pageSprite;
                            }
                        }
                    }


                    // Word boxes are built under imgPage02 after its size is set.
                    if (_page.wordBoxDatas != null)
                    {
                        _page.ebookViewerScript = this;
                        StartCoroutine(_page.CoMakeImageBox(curPageObj.imgPage02.transform));
                    }

                    _bIsExistData = true;
                    break;
                }
            }

            // The page is not cached, so both images wait on CoLoadingSprite.
            if (_bIsExistData == false)
            {
                Debug.Log("<color=red>StartImage02Loading _bIsExistData " + _bIsExistData.ToString() + "</color>");
                
                StartCoroutine(CoLoadingSprite(curPageObj.imgPage02, _pageIndex));
                if (curPageObj.bIsMobile == false)
                {
                    curPageObj.imgVerticalPage02.enabled = true;
                    StartCoroutine(CoLoadingSprite(curPageObj.imgVerticalPage02, _pageIndex));
                }
            }
        }

        /// <summary>
        /// Downloads the page's image again and replaces the item's texture and sprite. It shows
        /// the result on _imgPage and updates the original size. The downloaded bytes go straight
        /// to LoadImage, with no decrypt or Base64 step as in CoCashingPageDatas. On a request
        /// error the image is left as it was.
        /// </summary>
        IEnumerator CoReloadingSprite(EbookPageDataObject curPageData, Image _imgPage)
        {
            var page = booksXao.Book.Pages[curPageData.pageIndex];

            string _path = string.Format("{0}{1}", m_sResourcePath, page.ImagePath);
            Debug.Log("ReloadImage url " + _path);
            if (_path.Contains("://") == false && _path.Contains(":///") == false)
            {
                _path = "file://" + _path;
            }

            using (
                UnityWebRequest uwr =
                    UnityWebRequest.Get(_path))
            {
                yield return uwr.SendWebRequest();

                //이미지 로딩
                if (string.IsNullOrEmpty(uwr.error))
                {
                    // The texture the item already holds is destroyed before the new one is made.
                    if (curPageData.tempTexture2D)
                    {
                        Destroy(curPageData.tempTexture2D);
                    }


                    curPageData.tempTexture2D = new Texture2D(2, 2);
                    curPageData.tempTexture2D.LoadImage(uwr.downloadHandler.data);

                    curPageData.pageSprite = curPageData.tempTexture2D.SpriteFromTexture2D();
                    curPageData.pageSprite.name = "Page" + curPageData.pageIndex.ToString();
                    _imgPage.enabled = true;
                    _imgPage.overrideSprite = curPageData.pageSprite;
                    // The stored size follows the newly loaded texture.
                    curPageData.orignWidth = curPageData.pageSprite.texture.width;
                    curPageData.orignHeight = curPageData.pageSprite.texture.height;

                    Debug.Log("CoReloadingSprite " + curPageData.pageSprite.name);
                }
                else
                {
                    Debug.Log(uwr.error);
                }

                uwr.downloadHandler.Dispose();
                uwr.Dispose();
            }
        }


        /// <summary>
        /// Stops highlighting, then waits until bIsDataCashing is false, which means the whole
        /// caching pass is done and not just this page. If the page is then cached, it applies the
        /// sprite, records the size and builds word boxes, without resizing the Image. The spinner
        /// is hidden whether or not the page was found.
        /// </summary>
        IEnumerator CoLoadingSprite(Image _imgPage , int _pageIndex)
        {
            StopSoundText();

            // Holds until CoCashingPageDatas clears the flag at the end of its pass.
            while(bIsDataCashing == true)
            {
                yield return null;
            }

            

            foreach (var _page in listPageData)
            {
                if (_page.pageIndex == _pageIndex)
                {
                    Debug.Log(string.Format("CoLoadingSprite {0}", _pageIndex));

                    // Only the sprite is applied here; sizeDelta keeps whatever value the Image
                    // already had.
                    _imgPage.enabled = true;

                    _imgPage.overrideSprite = _page.pageSprite;
                    _page.orignWidth = _page.pageSprite.texture.width;
                    _page.orignHeight = _page.pageSprite.texture.height;

                    if (_page.wordBoxDatas != null)
                    {
                        StartCoroutine(_page.CoMakeImageBox(_imgPage.transform));
                    }

                    break;
                }
            }

            // Runs even when no cached page matched and the image was left unchanged.
            AppManager.Instance.EnableSpinnerUI(false);
        }
    }
}
