/*
 * Partial EbookViewerScript that ties the page slider to page loading, plays one audio clip per
 * page and moves between the two pages of a spread, and sets the viewer up when it opens. A slider
 * change goes through OnPageSliderValueChanged to SetPageSliderValue. If a needed page is not yet
 * in listPageData, that method caches it and hands off to CoJumpSliderPage; otherwise it swaps
 * page views and calls StartAudioLoading with an eAudioLoading tag. The private *LoadDone handlers
 * resume playback after such a load. The CheckEndAudioSource coroutine polls for the end of a clip
 * and calls EndPageAudio, which advances through the spread. Most methods share currentPageIndex,
 * pageCountOnScreen, thisAudioSource and coroutineCheckEndAudio, and ChangeAudioTime passes its
 * target time to the load handlers through two fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using QuokkaIndieStudio.DrawingUITexture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Android;
using Lorleria.Http;
using UnityEngine.Audio;
using UnityEngine.Networking;

namespace Lorleria
{
    public partial class EbookViewerScript : MonoBehaviour
    {
        /// <summary>
        /// 페이지 변경시 슬라이더 변경
        /// </summary>
        /// <param name="_curPageIdx"></param>
        /// <param name="_prevPageIdx"></param>
        public void SetPageSliderValue(int _curPageIdx, int _prevPageIdx)
        {
            // The field is written first because every check below reads currentPageIndex rather
            // than the parameter, while _prevPageIdx keeps the index the viewer is leaving.
            currentPageIndex = _curPageIdx;


            // Page objects hold a whole screen, so the object index is the page index divided by
            // pages per screen; with two per screen, page 5 maps to object 2.
            var curPageObjectIdx = currentPageIndex / pageCountOnScreen;
            Debug.Log("SetPageSliderValue _prevPageIdx " + _prevPageIdx);
            Debug.Log("SetPageSliderValue _curPageIdx " + _curPageIdx);


            // 현재 페이지에 해당하는 데이터가 있는지 체크
            currentPageObjectIndex = curPageObjectIdx;

            // Before the viewer has started this block is skipped, but the checks after it still
            // run for the current page and its spread partner.
            if (bIsStartEbookViewer)
            {
                // When the current page has no loaded data, nothing on screen changes; its data is
                // cached behind the spinner, CoJumpSliderPage is started with the previous index,
                // and the method returns early.
                Debug.Log($"페이지도 체크한다 {currentPageIndex}");
                Debug.Log($"화면 당 페이지 수 {pageCountOnScreen}");
                // 양쪽 모두 페이지 체크
                if (!listPageData.Any(page => page.pageIndex == currentPageIndex))
                {
                    StopSoundText();
                    Debug.Log($"로딩 페이지 {currentPageIndex}");
                    AppManager.Instance.EnableSpinnerUI(true);
                    CashingData(currentPageIndex);
                    StartCoroutine(CoJumpSliderPage(_prevPageIdx));
                    return;
                }

                // 화면 내 다음 페이지 체크

                if (pageCountOnScreen != 1)
                {
                    // A page whose index divides evenly by pages per screen is the left page of a
                    // spread, so its right partner must be loaded too; with 6 pages, page 4 also
                    // needs page 5. The last page of an odd book has no partner and is skipped.
                    if (currentPageIndex % pageCountOnScreen == 0)
                    {
                        if (currentPageIndex + 1 < pageTotalCount)
                        {
                            Debug.Log($"2페이지 중 다른 페이지도 체크한다 {currentPageIndex + 1}");
                            if (!listPageData.Any(page => page.pageIndex == currentPageIndex + 1))
                            {
                                StopSoundText();
                                Debug.Log($"로딩 페이지 {currentPageIndex + 1}");
                                AppManager.Instance.EnableSpinnerUI(true);
                                CashingData(currentPageIndex + 1);
                                StartCoroutine(CoJumpSliderPage(_prevPageIdx));
                                return;
                            }
                        }
                    }
                }
            }

            // This check runs whether or not the viewer has started. Every early return stops the
            // sound text, shows the spinner, caches the missing page and starts CoJumpSliderPage
            // with the previous index.
            if (!listPageData.Any(page => page.pageIndex == currentPageIndex))
            {
                StopSoundText();
                AppManager.Instance.EnableSpinnerUI(true);
                CashingData(currentPageIndex);
                StartCoroutine(CoJumpSliderPage(_prevPageIdx));
                return;
            }

            // Left pages need their right partner, and right pages need their left partner
            // (currentPageIndex - 1), before the spread can be shown.
            if (currentPageIndex % pageCountOnScreen == 0)
            {
                if (currentPageIndex + 1 < pageTotalCount && !listPageData.Any(page =>
                        page.pageIndex == currentPageIndex + 1))
                {
                    StopSoundText();
                    AppManager.Instance.EnableSpinnerUI(true);
                    CashingData(currentPageIndex + 1);
                    StartCoroutine(CoJumpSliderPage(_prevPageIdx));
                    return;
                }
            }
            else
            {
                if (currentPageIndex - 1 < pageTotalCount && !listPageData.Any(page =>
                        page.pageIndex == currentPageIndex - 1))
                {
                    StopSoundText();
                    AppManager.Instance.EnableSpinnerUI(true);
                    CashingData(currentPageIndex - 1);
                    StartCoroutine(CoJumpSliderPage(_prevPageIdx));
                    return;
                }
            }


            // This is true for any change of page in either direction, and false when the slider
            // lands on the page already shown.
            bool bIsPlusdirect = false;
            if (currentPageIndex != _prevPageIdx)
            {
                bIsPlusdirect = true;
            }


            // 로드된 페이지 데이터로 갱신
            if (bIsPlusdirect)
            {
                if (pageCountOnScreen != 1)
                {
                    // Moving by one page inside the same spread keeps the page objects as they
                    // are. With two per screen, going from 4 to 5 matches the first test and going
                    // from 5 to 4 matches the second. Any other jump hides the current object and
                    // shows the one for currentPageObjectIndex.
                    if (currentPageIndex % pageCountOnScreen == 1 &&
                        _curPageIdx == _prevPageIdx + 1)
                    {
                        Debug.Log("currentPageIndex % pageCountOnScreen == 1 ");
                    }
                    else if (currentPageIndex % pageCountOnScreen == 0 &&
                             _curPageIdx == _prevPageIdx - 1)
                    {
                        Debug.Log("currentPageIndex % pageCountOnScreen == 0 ");
                    }
                    else
                    {
                        GetCurrentPageObject().thisUIView.SetActive(false);
                        GetNextPageObject(currentPageObjectIndex).thisUIView.SetActive(true);
                    }
                }
                else
                {
                    GetCurrentPageObject().thisUIView.SetActive(false);
                    GetNextPageObject(currentPageObjectIndex).thisUIView.SetActive(true);
                }

                // The old clip is stopped before the new page's audio is requested with the
                // PageSlider tag. The container fades back in over 0.25 s, and caching is
                // restarted around the new page.
                thisAudioSource.Stop();
                StartAudioLoading(currentPageIndex, eAudioLoading.PageSlider);
                canvasGroupEbookContainer.DOFade(1f, 0.25f);
                CashingData(currentPageIndex);
            }

            // Progress is reported only outside bIsCashingBookData, after the viewer has started,
            // and from a left page. On every path that does not call RequestReadPage,
            // bIsLockMovePage is released here.
            if (!bIsCashingBookData)
            {
                if (bIsStartEbookViewer)
                {
                    if (currentPageIndex % pageCountOnScreen == 0)
                    {
                        var secondPageIdx = currentPageIndex + 1;
                        // Portrait sends no second page (-1). Landscape sends the right page only
                        // when it has a progress unit. The third argument is the page left, or -1
                        // when the page did not change.
                        if (AppManager.Instance.bIsPortraitMode)
                        {
                            RequestReadPage(currentPageIndex, -1,
                                currentPageIndex != _prevPageIdx ? _prevPageIdx : -1);
                        }
                        else
                        {
                            RequestReadPage(currentPageIndex,
                                secondPageIdx < listPageProgressUnit.Count ? secondPageIdx : -1,
                                currentPageIndex != _prevPageIdx ? _prevPageIdx : -1);
                        }
                    }
                    else
                    {
                        bIsLockMovePage = false;
                    }
                }
                else
                {
                    bIsLockMovePage = false;
                }
            }
            else
            {
                bIsLockMovePage = false;
            }

            // Translation data is refreshed on every path that reaches the end, but not after the
            // early returns that wait for page data.
            RefleshTranslateData();
        }

        /// <summary>
        /// The coroutine raises bIsDataCashing first, then waits half a second before caching
        /// around whatever currentPageIndex holds at that moment.
        /// </summary>
        private IEnumerator CoCashingDataFromPageSlider()
        {
            bIsDataCashing = true;
            yield return new WaitForSeconds(0.5f);
            CashingData(currentPageIndex);
        }

        /// <summary>
        /// This handler follows a slider-driven audio load. It restarts the clip from 0, switches
        /// to the pause button, restarts the end-of-audio poller, records the page for cached
        /// books, and lights that page's progress units.
        /// </summary>
        private void PageSliderAudioLoadDone()
        {
            Debug.Log("PageSliderAudioLoadingDone");
            thisAudioSource.time = 0f;
            thisAudioSource.Play();
            PlayAudioObject(true);


            if (bIsCashingBookData)
            {
                savedPageIndex = currentPageIndex;
            }

            SetEnableProgressUnit(currentPageIndex);
        }

        /// <summary>
        /// Out-of-range indexes are clamped to the last unit, so the list must hold at least one
        /// unit. Each unit is enabled with a second flag that says whether its page number is in
        /// listSavePageNo.
        /// </summary>
        public void SetEnableProgressUnit(int _currentPageIndex)
        {
            if (_currentPageIndex >= listPageProgressUnit.Count)
            {
                _currentPageIndex = listPageProgressUnit.Count - 1;
            }

            // With one page per screen, only that page's unit is marked.
            if (pageCountOnScreen <= 1)
            {
                listPageProgressUnit[_currentPageIndex].EnableUnit(true,
                    listSavePageNo.Any(_page => _page.pageNo == _currentPageIndex));
            }
            else
            {
                // Left page: it is marked along with its right partner, if one exists; with 10
                // units, index 4 marks 4 and 5.
                if (_currentPageIndex % pageCountOnScreen == 0)
                {
                    listPageProgressUnit[_currentPageIndex].EnableUnit(true,
                        listSavePageNo.Any(_page => _page.pageNo == _currentPageIndex));
                    var _nextPageIndex = _currentPageIndex + 1;
                    if (_nextPageIndex < listPageProgressUnit.Count)
                    {
                        listPageProgressUnit[_nextPageIndex].EnableUnit(true,
                            listSavePageNo.Any(_page => _page.pageNo == _nextPageIndex));
                    }
                }
                else if (_currentPageIndex % pageCountOnScreen == pageCountOnScreen - 1)
                {
                    // Last page of a screen: the page before it is marked as well; with two per
                    // screen, index 7 marks 6 and 7.
                    int _prevPageIndex = _currentPageIndex - 1;
                    listPageProgressUnit[_prevPageIndex].EnableUnit(true,
                        listSavePageNo.Any(_page => _page.pageNo == _prevPageIndex));
                    listPageProgressUnit[_currentPageIndex].EnableUnit(true,
                        listSavePageNo.Any(_page => _page.pageNo == _currentPageIndex));
                }
            }
        }

        public void OnPageSliderValueChanged()
        {
            // The label follows the slider even while the handler below ignores the change.
            textSliderCurrentPage.text = pageSlider.value.ToString("N0");

            // While bIsSliderSelect is set, only the label updates and no page change is made.
            if (bIsSliderSelect)
            {
                return;
            }

            // A maxValue of 0 means the slider has no page range yet, so nothing is loaded.
            if (pageSlider.maxValue == 0f)
            {
                return;
            }

            Debug.Log("OnPageSliderValueChanged pageSlider.value " + pageSlider.value);
            Debug.Log("OnPageSliderValueChanged currentPageIndex " + currentPageIndex);
            // currentPageIndex still holds the old page here, because SetPageSliderValue
            // overwrites it with the slider value.
            int _prevPageIdx = currentPageIndex;

            SetPageSliderValue((int)pageSlider.value, _prevPageIdx);
        }

        /// <summary>
        /// The play and pause buttons always show opposite states. Only one end-of-audio poller
        /// runs at a time, because any earlier one is stopped before a new one starts.
        /// </summary>
        public void PlayAudioObject(bool _bIsPlay)
        {
            Debug.Log("PlayAudioObject _bIsPlay " + _bIsPlay);
            objBtnPlay.SetActive(!_bIsPlay);
            objBtnPause.SetActive(_bIsPlay);

            if (_bIsPlay)
            {
                // 기존 코루틴 정지
                if (coroutineCheckEndAudio != null)
                {
                    StopCoroutine(coroutineCheckEndAudio);
                }

                coroutineCheckEndAudio = StartCoroutine(CheckEndAudioSource());
            }
            else
            {
                // On pause the poller is stopped, but the field keeps its handle, so later calls
                // stop it again without effect.
                Debug.Log("StopCoroutine CheckEndAudioSource");
                // 기존 코루틴 정지
                if (coroutineCheckEndAudio != null)
                {
                    StopCoroutine(coroutineCheckEndAudio);
                }
            }
        }

        /// <summary>
        /// 페이지 끝 사운드 체크
        /// </summary>
        public void EndPageAudio()
        {
            // savedInt starts as the page whose audio just ended and is later moved to the page
            // the viewer goes to. That value feeds savedPageIndex and the progress units at the
            // end.
            int savedInt = currentPageIndex;
            Debug.Log("EndPageAudio " + thisAudioSource.clip.length);
            Debug.Log("currentPageIndex " + currentPageIndex);
            Debug.Log("pageTotalCount " + pageTotalCount);

            // An index past the last page is pulled back to the last page. Playback ends, the
            // book-end check runs, and the method returns.
            if (savedInt > pageTotalCount - 1) // 다음 페이지가 없다면
            {
                currentPageIndex = pageTotalCount - 1;
                thisAudioSource.Stop();
                PlayAudioObject(false);
                CheckBookEnd();

                return;
            }
            else
            {
                // Finishing the last page's audio opens the top menu, then the normal
                // end-of-spread handling below still runs.
                if (savedInt >= pageTotalCount - 1) // 다음 페이지가 없다면
                {
                    // 상단 메뉴판 내리기
                    ShowTopDownMenu(true);
                }
            }

            // (page + 1) divisible by pages per screen means the audio just ended on the last page
            // of a spread; with two per screen, page 5 gives 6 % 2 == 0. With one page per screen
            // this holds for every page.
            if ((savedInt + 1) % pageCountOnScreen == 0)
            {
                Debug.Log("두 페이지 음원을 모두 플레이 했다 " + currentPageObjectIndex);
                Debug.Log("currentPageIndex " + currentPageIndex);
                Debug.Log("bIsAutoPlay " + bIsAutoPlay);


                // With autoplay, the next spread is opened through CoForwardPage. Past the last
                // page, autoplay switches itself off and the toggle buttons flip to match.
                if (bIsAutoPlay)
                {
                    savedInt = currentPageIndex + 1;


                    thisAudioSource.Stop();
                    if (savedInt > pageTotalCount - 1) // 다음 페이지가 없다면
                    {
                        currentPageIndex = pageTotalCount - 1;
                        PlayAudioObject(false);
                        bIsAutoPlay = false;
                        objBtnToggleAutoPlayOff.SetActive(!bIsAutoPlay);
                        objBtnToggleAutoPlayOn.SetActive(bIsAutoPlay);
                    }
                    else
                    {
                        StartCoroutine(CoForwardPage(savedInt));
                    }
                }
                else
                {
                    thisAudioSource.Stop();
                    PlayAudioObject(false);
                }
            }
            else
            {
                // The left page finished, so the right page's audio is loaded with the
                // EndAudioCheck tag and the slider moves to it. A book with no page after it stops
                // instead.
                savedInt = currentPageIndex + 1;
                if (savedInt <= pageTotalCount - 1) // 다음 페이지가 있다면
                {
                    thisAudioSource.Stop();

                    StartAudioLoading(savedInt, eAudioLoading.EndAudioCheck);
                    pageSlider.value = savedInt;
                }
                else
                {
                    currentPageIndex = pageTotalCount - 1;
                    thisAudioSource.Stop();
                    PlayAudioObject(false);
                }
            }

            // savedInt may point one past the last page here. currentPageIndex is clamped, and
            // SetEnableProgressUnit clamps its own argument.
            if (savedInt > pageTotalCount - 1)
            {
                currentPageIndex = pageTotalCount - 1;
            }

            if (bIsCashingBookData == true)
            {
                savedPageIndex = savedInt;
            }

            SetEnableProgressUnit(savedInt);
            CheckBookEnd();
        }

        /// <summary>
        /// This handler follows an EndAudioCheck load. It plays the new page from the start, and
        /// pages in vertical mode move to their second-page position.
        /// </summary>
        private void EndPagaAudioLoadDone()
        {
            thisAudioSource.time = 0f;
            thisAudioSource.Play();
            PlayAudioObject(true);

            var currentPageObject = GetCurrentPageObject();
            if (currentPageObject.bIsVerticalMode)
            {
                currentPageObject.SetSecondPagePos();
            }
        }

        /// <summary>
        /// The poller checks every 0.1 s. It only acts when no slider drag or page-move lock is
        /// active, the source is not playing, and a clip is assigned.
        /// </summary>
        private IEnumerator CheckEndAudioSource()
        {
            Debug.Log("CheckEndAudioSource");
            var _wait = new WaitForSeconds(0.1f);
            while (true)
            {
                yield return _wait;


                if (!bIsSliderSelect)
                {
                    if (!bIsLockMovePage)
                    {
                        if (!thisAudioSource.isPlaying)
                        {
                            if (thisAudioSource.clip != null)
                            {
                                Debug.Log("CheckEndAudioSource length " + thisAudioSource.clip.length);
                                Debug.Log("CheckEndAudioSource time " + thisAudioSource.time);

                                // Playback that reached the clip's length counts as the end of the
                                // page.
                                if (thisAudioSource.clip.length <= thisAudioSource.time)
                                {
                                    EndPageAudio();
                                }
                                else
                                {
                                    // 오디오 길이가 0.5초 이하일 경우
                                    yield return new WaitForSeconds(1f);
                                    // A stop before the end is checked again after one second. A
                                    // clip of 0.5 s or less is treated as finished, with an extra
                                    // half-second pause so it is not handled twice. A position
                                    // back at 0 means playback stopped early, and the page is also
                                    // advanced.
                                    if (thisAudioSource.clip != null &&
                                        thisAudioSource.clip.length <= 0.5f)
                                    {
                                        EndPageAudio();
                                        yield return new WaitForSeconds(0.5f);
                                    }
                                    else if (thisAudioSource.time <= 0f)
                                    {
                                        // 재생도중 멈춘경우, 다음 페이지로 넘어감.
                                        EndPageAudio();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Seeking is ignored unless audio is playing. The target time and the clip length are
        /// stored in fields, because the seek may cross to a neighbouring page whose audio loads
        /// asynchronously, and the load handlers read them.
        /// </summary>
        public void ChangeAudioTime(float offsetTime)
        {
            if (!thisAudioSource.isPlaying)
            {
                return;
            }

            audioLengthAudioTimeChange = thisAudioSource.clip.length;
            float curAudioTime = thisAudioSource.time;
            timeAudioTimeChange = curAudioTime + offsetTime;

            Debug.Log("ChangeAudioTime length " + audioLengthAudioTimeChange);
            Debug.Log("ChangeAudioTime _curtime " + curAudioTime);
            Debug.Log("ChangeAudioTime _time " + timeAudioTimeChange);

            // A target before 0 on the left page restarts that page at 0. On a right page the
            // viewer moves back one page and loads it with the Backward tag; for example, 3 s with
            // an offset of -5 gives -2, and page 5 moves to page 4.
            if (timeAudioTimeChange < 0f)
            {
                // 이전페이지
                if (currentPageIndex % pageCountOnScreen == 0)
                {
                    timeAudioTimeChange = 0f;
                    thisAudioSource.time = timeAudioTimeChange;
                    thisAudioSource.Play();
                    PlayAudioObject(true);
                    StopSoundText();
                    StartSoundText();
                }
                else
                {
                    currentPageIndex -= 1;
                    pageSlider.value = currentPageIndex;
                    thisAudioSource.Stop();
                    StartAudioLoading(currentPageIndex, eAudioLoading.ChangeAudioTimeBackward);
                }
            }
            else if (timeAudioTimeChange > audioLengthAudioTimeChange) // 남은 시간이 오디오 길이보다 크다면
            {
                // A target past the end is clamped to the clip length first. On the last page of a
                // spread it seeks there and plays; otherwise the viewer moves to the next page.
                // Because of the clamp, ChangeAudioTimeForwardLoadDone always computes 0 for the
                // new page: length 10, time 8, offset 5 gives 13, clamped to 10, then 10 - 10 = 0.
                timeAudioTimeChange = audioLengthAudioTimeChange;
                // 다음 페이지로 넘어간다
                if (currentPageIndex % pageCountOnScreen == pageCountOnScreen - 1)
                {
                    thisAudioSource.time = timeAudioTimeChange;
                    thisAudioSource.Play();
                    PlayAudioObject(true);
                    StopSoundText();
                    StartSoundText();
                }
                else
                {
                    currentPageIndex += 1;
                    pageSlider.value = currentPageIndex;
                    thisAudioSource.Stop();
                    StartAudioLoading(currentPageIndex, eAudioLoading.ChangeAudioTimeForward);
                }
            }
            else // 현재 페이지에서 음원이 이동
            {
                // An in-page seek keeps the current clip and restarts the sound-text highlighting
                // at the new time.
                thisAudioSource.time = timeAudioTimeChange;
                PlayAudioObject(true);
                StopSoundText();
                StartSoundText();
            }

            if (bIsCashingBookData)
            {
                savedPageIndex = currentPageIndex;
            }

            SetEnableProgressUnit(currentPageIndex);
        }

        /// <summary>
        /// This handler follows a Backward load. A negative leftover time from ChangeAudioTime
        /// becomes 0, so the previous page plays from its beginning.
        /// </summary>
        private void ChangeAudioTimeBackwardLoadDone()
        {
            Debug.Log("ChangeAudioTimeBackwardLoadDone timeAudioTimeChange " + timeAudioTimeChange);

            if (timeAudioTimeChange <= 0f)
            {
                timeAudioTimeChange = 0f;
            }

            thisAudioSource.time = timeAudioTimeChange;
            thisAudioSource.Play();
            PlayAudioObject(true);
        }

        private void ChangeAudioTimeForwardLoadDone()
        {
            // The old page's length is subtracted to get the position in the new clip. A result
            // that is still beyond the new clip means the new page has no usable audio, so
            // playback stops.
            timeAudioTimeChange -= audioLengthAudioTimeChange;

            Debug.Log("ChangeAudioTimeBackwardLoadDone timeAudioTimeChange " + timeAudioTimeChange);
            Debug.Log("ChangeAudioTimeBackwardLoadDone thisAudioSource length" + thisAudioSource.clip.length);
            if (timeAudioTimeChange >= thisAudioSource.clip.length)
            {
                // 마지막 페이지의 음원을 가져오지 못했다는 뜻
                timeAudioTimeChange = 0f;
                thisAudioSource.time = timeAudioTimeChange;
                thisAudioSource.Stop();
                PlayAudioObject(false);
                return;
            }

            if (timeAudioTimeChange <= 0f)
            {
                timeAudioTimeChange = 0f;
            }

            thisAudioSource.time = timeAudioTimeChange;
            thisAudioSource.Play();
            PlayAudioObject(true);
        }

        /// <summary>
        /// The speed is saved under "ChangeAudioSpeed" in PlayerPrefs. AudioSource.pitch changes
        /// both tempo and pitch.
        /// </summary>
        public void ChangeAudioSpeed(float speed)
        {
            PlayerPrefs.SetFloat("ChangeAudioSpeed", speed);
            thisAudioSource.pitch = speed;

            // At normal speed the mixer group is bypassed and its parameter is reset to 1.
            if (speed == 1f)
            {
                thisAudioSource.outputAudioMixerGroup = null;
                pitchBend.audioMixer.SetFloat("pitchBend", 1f / speed);
                return;
            }

            // At any other speed the source is routed through the pitchBend group, whose exposed
            // "pitchBend" parameter is set to the reciprocal of the speed; for example, 1.5x gives
            // about 0.667.
            thisAudioSource.outputAudioMixerGroup = pitchBend;
            pitchBend.audioMixer.SetFloat("pitchBend", 1f / speed);
        }


        /// <summary>
        /// 현재 페이지 중 문장 이동
        /// </summary>
        public void MoveToSentence(bool _bIsNext = true)
        {
            // Sentence jumps only happen while audio plays. Positions past the clip length, and
            // pages with no word box data, are ignored.
            if (!thisAudioSource.isPlaying)
            {
                return;
            }

            int _selectIdx = 0;
            float _total = thisAudioSource.clip.length;
            float _current = thisAudioSource.time;
            if (_current > _total)
            {
                return;
            }


            // 해당 문장 찾기
            var pageItem = curSoundTextPageItem;
            if (pageItem.wordBoxDatas == null || pageItem.wordBoxDatas.Count == 0)
            {
                return;
            }

            // The sentence is the one whose start and end strictly enclose the current time. A
            // time exactly on a boundary, or in a gap between sentences, matches none, and nothing
            // happens.
            for (int i = 0; i < pageItem.sentenceList.Count; i++)
            {
                if (_current > pageItem.sentenceList[i].startTime && _current < pageItem.sentenceList[i].endTime)
                {
                    _selectIdx = i;

                    if (_bIsNext)
                    {
                        if (_selectIdx + 1 < pageItem.sentenceList.Count)
                        {
                            // The jump is passed to ChangeAudioTime as a relative offset; at 12.4
                            // s with the next sentence starting at 15.0 s, the offset is 2.6 s.
                            float time = pageItem.sentenceList[_selectIdx + 1].startTime -
                                         _current;
                            ChangeAudioTime(time);
                        }
                        else
                        {
                            // After the last sentence in landscape, a left page hands over to the
                            // right page with the Forward tag. In portrait, or on a right page,
                            // playback simply stops.
                            if (!AppManager.Instance.bIsPortraitMode)
                            {
                                if (currentPageIndex % pageCountOnScreen == 0)
                                {
                                    currentPageIndex += 1;
                                    pageSlider.value = currentPageIndex;
                                    thisAudioSource.Stop();
                                    StartAudioLoading(currentPageIndex, eAudioLoading.ChangeAudioTimeForward);
                                }
                                else
                                {
                                    thisAudioSource.Stop();
                                    StopSoundText();
                                    PlayAudioObject(false);
                                }
                            }
                            else
                            {
                                thisAudioSource.Stop();
                                StopSoundText();
                                PlayAudioObject(false);
                            }
                        }
                    }
                    else
                    {
                        if (_selectIdx - 1 >= 0)
                        {
                            // The offset to the previous sentence's start is negative, so
                            // ChangeAudioTime moves the position backward.
                            float time = pageItem.sentenceList[_selectIdx - 1].startTime -
                                         _current;
                            ChangeAudioTime(time);
                        }
                        else
                        {
                            // Before the first sentence in landscape, a right page (index % pages
                            // == 1) goes back to its left page. Otherwise playback stops and the
                            // end-of-audio poller is halted.
                            if (!AppManager.Instance.bIsPortraitMode)
                            {
                                if (currentPageIndex % pageCountOnScreen == 1)
                                {
                                    currentPageIndex -= 1;
                                    pageSlider.value = currentPageIndex;
                                    thisAudioSource.Stop();
                                    StartAudioLoading(currentPageIndex, eAudioLoading.ChangeAudioTimeBackward);
                                }
                                else
                                {
                                    thisAudioSource.Stop();
                                    StopSoundText();
                                    PlayAudioObject(false);
                                    if (coroutineCheckEndAudio != null)
                                    {
                                        StopCoroutine(coroutineCheckEndAudio);
                                    }
                                }
                            }
                            else
                            {
                                thisAudioSource.Stop();
                                StopSoundText();
                                PlayAudioObject(false);
                                if (coroutineCheckEndAudio != null)
                                {
                                    StopCoroutine(coroutineCheckEndAudio);
                                }
                            }
                        }
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// The toggle plays a different effect for on and off. Child 0 and child 1 of the button
        /// show the on and off states, and they are updated before the early return for pages
        /// without word box data.
        /// </summary>
        public void ClickTextHighlight()
        {
            bIsTextHighlight = !bIsTextHighlight;
            AppManager.Instance.PlayEffect(
                bIsTextHighlight ? "sound_common_button_default_in" : "sound_common_button_default_close", 0.5f);
            objBtnTextHighlight.transform.GetChild(0).gameObject.SetActive(bIsTextHighlight);
            objBtnTextHighlight.transform.GetChild(1).gameObject.SetActive(!bIsTextHighlight);

            if (bIsTextHighlight)
            {
                var pageItem = curSoundTextPageItem;
                if (pageItem.wordBoxDatas == null || pageItem.wordBoxDatas.Count == 0)
                {
                    return;
                }

                // Turning highlighting on fully fills only the boxes of the sentence being spoken
                // at the current audio time.
                float time = thisAudioSource.time;

                foreach (var sentence in pageItem.sentenceList)
                {
                    if (time > sentence.startTime && time < sentence.endTime)
                    {
                        foreach (var rect in sentence.rectList)
                        {
                            rect.imgBox.fillAmount = 1f;
                        }

                        break;
                    }
                }
            }
            else
            {
                // Turning it off clears the fill of every sentence box on the page.
                var pageItem = curSoundTextPageItem;
                if (pageItem.wordBoxDatas == null || pageItem.wordBoxDatas.Count == 0)
                {
                    return;
                }

                foreach (var sentence in pageItem.sentenceList)
                {
                    foreach (var rect in sentence.rectList)
                    {
                        rect.imgBox.fillAmount = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// pcPageObjs must hold at least two page objects, which become the first and second page
        /// of a spread.
        /// </summary>
        void Awake()
        {
            firstPageObj = pcPageObjs[0];
            secondPageObj = pcPageObjs[1];
            firstPageObj.gameObject.SetActive(true);
            secondPageObj.gameObject.SetActive(true);
            // The flag is set to true on every device, and the memory size is only logged.
            bIsSmallRamSize = true;
            Debug.Log("systemMemorySize " + SystemInfo.systemMemorySize);

            // 소리 컨트롤러 초기화
            InitSoundController();

            objBookLoading.SetActive(false);

            // The quiz/diagram button checks whether the read-page count has reached the page
            // total. The book status string then decides which popup it opens or whether it shows
            // a guide instead.
            objQuizDiagramBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                // 수행해야 할 총 페이지수 == 읽은 페이지 수 		
                if (pageTotalCount <= listSavePageNo.Count)
                {
                    // Opening the next step cancels any pending result popup.
                    bIsWaitingShowResultPopup = false;
                    StopCoroutine(nameof(CoShowResultPopup));
                    // Status "4" offers the result popup. Its second button switches back to
                    // landscape if needed, ends the reading session, and requests the result once
                    // the end request calls back.
                    if (AppManager.Instance.selectedBookItemDao.status.Equals("4"))
                    {
                        PopupManager.Instance.ShowPopup
                        (
                            this,
                            ePopupType.BookNextStepResult,
                            null,
                            (object sender, ePopupTypeResult result) =>
                            {
                                if (result != ePopupTypeResult.ButtonOneClick)
                                {
                                    if (result == ePopupTypeResult.ButtonTwoClick)
                                    {
                                        if (AppManager.Instance.bIsPortraitMode)
                                        {

                                            SetLandscapeMode();
                                        }
                                        RequestReadEnd(new(() =>
                                        {
                                            RequestBookResult();
                                        }));
                                    }
                                }
                            }
                        );
                    }
                    else
                    {
                        // Other statuses on a finished book open the next-step popup. Its second
                        // button sets the quiz flag for "2" and the diagram flag for "3" before
                        // changing screens.
                        PopupManager.Instance.ShowPopup
                        (
                            this,
                            ePopupType.BookNextStep,
                            null,
                            (object sender, ePopupTypeResult result) =>
                            {
                                if (result != ePopupTypeResult.ButtonOneClick)
                                {
                                    if (result == ePopupTypeResult.ButtonTwoClick)
                                    {
                                        if (AppManager.Instance.bIsPortraitMode)
                                        {

                                            SetLandscapeMode();
                                        }
                                        AppManager.Instance.bIsPlayQuiz =
                                            AppManager.Instance.selectedBookItemDao.status.Equals("2");
                                        AppManager.Instance.bIsPlayDiagram =
                                            AppManager.Instance.selectedBookItemDao.status.Equals("3");
                                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                                    }
                                }
                            }
                        );
                    }
                }
                else
                {
                    // Statuses "2" and "3" may open the next step before every page is read.
                    if (AppManager.Instance.selectedBookItemDao.status.Equals("2") ||
                        AppManager.Instance.selectedBookItemDao.status.Equals("3"))
                    {
                        PopupManager.Instance.ShowPopup
                        (
                            this,
                            ePopupType.BookNextStep,
                            null,
                            (object sender, ePopupTypeResult result) =>
                            {
                                if (result != ePopupTypeResult.ButtonOneClick)
                                {
                                    if (result == ePopupTypeResult.ButtonTwoClick)
                                    {
                                        if (AppManager.Instance.bIsPortraitMode)
                                        {

                                            SetLandscapeMode();
                                        }
                                        AppManager.Instance.bIsPlayQuiz =
                                            AppManager.Instance.selectedBookItemDao.status.Equals("2");
                                        AppManager.Instance.bIsPlayDiagram =
                                            AppManager.Instance.selectedBookItemDao.status.Equals("3");
                                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                                    }
                                }
                            }
                        );
                    }
                    else
                    {
                        // 다 읽지 않았을 때 가이드 문구 노출
                        objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().objGuideQuizDiagram.SetActive(true);
                        // For any other unfinished book, the guide text is shown and hidden again
                        // after 3 seconds.
                        DOVirtual.DelayedCall(3f, () =>
                        {
                            objQuizDiagramBtn.GetComponent<QuizDiagramBtn>().objGuideQuizDiagram.SetActive(false);
                        });
                    }
                }
            });
        }

        void OnEnable()
        {
            // Nothing is set up until the app has finished loading.
            if (!AppManager.Instance.bIsLoadingComplete)
            {
                return;
            }

            AppManager.Instance.StopBGM();
            AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
            AppManager.Instance.SetCurrentScreen(eScreenType.EbookViewer);
            AppManager.Instance.EnableMenuUI(false);
            AppManager.Instance.EnableSpinnerUI(true);
            AppManager.Instance.eBookViewerScript = this;

            bIsWriting = false;
            drawTextureUI.Clear();
            drawTextureUI.gameObject.SetActive(bIsWriting);
            // The writing button appears only for users whose type is "teacher", compared
            // case-insensitively.
            if (Singleton<RequestManager>.Instance.responseLoginDao.user.type.ToLower().Equals(
                    "teacher"))
            {
                btnWriting.SetActive(true);
            }
            else
            {
                btnWriting.SetActive(false);
            }


            btnBookScript.SetActive(false);

            popupBookScriptMin.SetActive(false);
            popupBookScriptMax.SetActive(false);
            bIsBookScriptPopup = false;


            bIsWaitingShowResultPopup = false;
            bIsWaitingResonse = false;
            bIsLocalLockMovePage = false;
            bIsDataCashing = false;

            frameBookInfo.textBookTitle.text = AppManager.Instance.selectedBookItemDao.title;
            frameBookInfo.gameObject.SetActive(false);

            objResult.SetActive(false);
            objEbook.SetActive(true);
            canvasGroupEbookViewer.gameObject.SetActive(true);
            // Both canvas groups start fully transparent, and page loading fades the container in
            // later.
            canvasGroupEbookViewer.alpha = 0f;
            canvasGroupEbookContainer.alpha = 0f;

            // The list of read pages starts empty on every opening.
            listSavePageNo.Clear();
            bIsFirstOpenSkipFirstPage = false;

            objBtnPlay.SetActive(true);
            objBtnPause.SetActive(false);
            objBtnPrevScreen.SetActive(true);
            objBtnNextScreen.SetActive(true);
            bIsAutoPlay = false;

            objBtnToggleAutoPlayOff.SetActive(!bIsAutoPlay);
            objBtnToggleAutoPlayOn.SetActive(bIsAutoPlay);

            objToggleSpeed.SetActive(false);


            objPopupSliderInfo.SetActive(false);

            // Both branches use two pages per screen and mark the page objects with index -1,
            // meaning no page is assigned yet. Mobile also sets a swipe threshold and turns
            // multitouch on; ClosePanelUI turns it off again.
            if (AppManager.Instance.bIsMobileTablet || AppManager.Instance.bIsMobilePhone)
            {
                MIN_SWIPE_DISTANCE = 0.115f;
                Input.multiTouchEnabled = true;
                pageCountOnScreen = 2;
                firstPageObj.ebookViewerScript = this;
                firstPageObj.indexPage = -1;
                firstPageObj.SetMoblieLandscapeMode();
                firstPageObj.thisUIView.SetActive(false);

                secondPageObj.ebookViewerScript = this;
                secondPageObj.indexPage = -1;
                secondPageObj.SetMoblieLandscapeMode();
                secondPageObj.thisUIView.SetActive(false);

                objPageZoomSlider.SetActive(false);
                if (coShowGuideMenuOnOff != null)
                {
                    StopCoroutine(coShowGuideMenuOnOff);
                }

                if (uiViewGuideMenuShow != null && uiViewGuideMenuShow.gameObject.activeSelf)
                {
                    uiViewGuideMenuShow.SetActive(false);
                }

                if (uiViewGuideMenuClose != null && uiViewGuideMenuClose.gameObject.activeSelf)
                {
                    uiViewGuideMenuClose.SetActive(false);
                }

                if (canvasGroupEbookSetting != null)
                {
                    canvasGroupEbookSetting.alpha = 0f;
                    canvasGroupEbookSetting.gameObject.SetActive(false);
                }

                bIsLockSwape = false;
                bIsLockOrientation = false;

                objBtnSwitchingScreen.SetActive(true);
                objDividerSetting.SetActive(true);

                // The navigation bar's starting width is recorded here for later use.
                originNaviBarWidth = tfNavi.GetComponent<RectTransform>().rect.width;
            }
            else // 윈도우/mac 일 때
            {
                // The desktop branch lays pages out horizontally and resets the zoom slider to 0.
                pageCountOnScreen = 2;
                firstPageObj.ebookViewerScript = this;
                firstPageObj.SetHorizonMode();
                firstPageObj.indexPage = -1;
                firstPageObj.thisUIView.SetActive(false);

                secondPageObj.ebookViewerScript = this;
                secondPageObj.SetHorizonMode();
                secondPageObj.indexPage = -1;
                secondPageObj.thisUIView.SetActive(false);

                objPageZoomSlider.SetActive(false);
                objPageZoomSlider.GetComponent<PopupPageZoom>().zoomSlider.value = 0f;
                objGuideNextBtn.SetActive(false);
                objGuidePrevBtn.SetActive(false);
                objGuideShowMenuTopBtn.SetActive(false);
                objGuideShowMenuBottomBtn.SetActive(false);

                objBtnSwitchingScreen.SetActive(false);
                objDividerSetting.SetActive(false);
            }

            objGuideOverlay.SetActive(false);
            EbookXmlLoading();
            AppManager.Instance.EnableSpinnerUI(true);
            if (bIsCashingBookData)
            {
                AppManager.Instance.EnableSpinnerUI(true);
                if (coShowGuideMenuOnOff != null)
                {
                    StopCoroutine(coShowGuideMenuOnOff);
                }

                if (uiViewGuideMenuShow != null && uiViewGuideMenuShow.gameObject.activeSelf)
                {
                    uiViewGuideMenuShow.SetActive(false);
                }

                if (uiViewGuideMenuClose != null && uiViewGuideMenuClose.gameObject.activeSelf)
                {
                    uiViewGuideMenuClose.SetActive(false);
                }
            }
            else
            {
                AppManager.Instance.EnableSpinnerUI(true);
            }

            // StopAllCoroutines ends every coroutine on this component, including any end-of-audio
            // poller from an earlier session. The guide and data loading start after it, so they
            // keep running.
            bIsStartEbookViewer = false;
            StopAllCoroutines();
            StartCoroutine(CoInitEbookGuide());
            EbookDataLoading();
        }

        /// <summary>
        /// Closing hides the viewer, restores landscape orientation, and disables the multitouch
        /// that OnEnable turns on for mobile devices.
        /// </summary>
        public void ClosePanelUI()
        {
            canvasGroupEbookViewer.alpha = 0f;

            if (AppManager.Instance.bIsPortraitMode)
            {

                SetLandscapeMode();
            }

            Input.multiTouchEnabled = false;
        }
    }
}
