/*
 * Builds the main home screen from one server request. When the component is enabled after app
 * loading has finished, RequestMain posts the logged-in account's access key to the main endpoint.
 * Its success callback fills each serialized frame from the response: user name, reading and
 * mission progress, membership period, match stats, a featured book, weekly books, an explore list
 * and other books. Button listeners are removed and re-added on each response, so repeated loads
 * replace handlers rather than stacking them. Every book-detail popup calls RequestMain again when
 * it closes, so progress shown here is refreshed after each visit.
 */
using BestHTTP;
using Cysharp.Threading.Tasks;
using Lorleria.Http;
using System;
using System.Runtime.CompilerServices;
using TMPro;
using Lorleria.Main;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Lorleria
{
    /// <summary>
    /// The frame references are set in the inspector and are read only inside Start and the
    /// RequestMain response callback, so all of them must be assigned before the screen is enabled.
    /// </summary>
    public class MainScriptNewVersion : MonoBehaviour
    {
        [SerializeField]
        FrameBook frameBook;
        [SerializeField]
        FrameBookInfo frameBookInfo;
        [SerializeField]
        FrameSeriesInfo frameSeries;
        [SerializeField]
        FrameMissionInfo frameMission;
        [SerializeField]
        FrameMembershipInfo frameMembership;
        [SerializeField]
        FrameWeekMore frameWeekMore;
        [SerializeField]
        FrameExploreMore frameExploreMore;
        [SerializeField]
        FrameUserInfo frameUserInfo;
        [SerializeField]
        FrameFriends frameFriendInfo;
        [SerializeField]
        FrameOtherBooks frameOtherBooks;

        /// <summary>
        /// Passed to AppManager.SetCurrentScreen each time the screen is enabled after loading is
        /// complete.
        /// </summary>
        public eScreenType type;
        [SerializeField]
        GameObject objBtnQuit;

        /// <summary>
        /// Runs once per component lifetime, so the listeners added here are never removed or
        /// duplicated, unlike those bound in RequestMain.
        /// </summary>
        void Start()
        {
            // The quit button is visible only in the Windows and macOS standalone players and
            // editors; on every other platform it is hidden.
            objBtnQuit.SetActive(Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer ||
                                Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor);
            // Plays the close sound, then asks for confirmation; only ButtonTwoClick quits, any
            // other popup result does nothing. ClickQuit shows the same popup without the sound.
            objBtnQuit.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_close");
                PopupManager.Instance.ShowPopup(this, ePopupType.AppQuitCancel, null, (sender, result) =>
                {
                    if (result == ePopupTypeResult.ButtonTwoClick)
                        AppManager.Instance.AppQuit();
                }, null, null);
            });

            // Uses the horizontal normalized scroll position to toggle edge fades: at x = 0 the
            // left fade is hidden and the right shown, anywhere between 0.01 and 0.99 both are
            // shown, and at x = 1 only the left remains.
            frameOtherBooks.GetComponent<ScrollRect>().onValueChanged.AddListener((pos) =>
            {
                frameOtherBooks.objFadeLeft.SetActive(pos.x > 0.01f);
                frameOtherBooks.objFadeRight.SetActive(pos.x < 0.99f);
            });
        }

        /// <summary>
        /// Returns early until AppManager reports loading complete, so an enable during startup
        /// sends no request and changes no menu state.
        /// </summary>
        private void OnEnable()
        {
            if (!AppManager.Instance.bIsLoadingComplete)
                return;

            // The spinner is switched off as soon as RequestMain returns, which is not tied to
            // when the response callback runs.
            AppManager.Instance.EnableSpinnerUI(true);
            AppManager.Instance.SetCurrentScreen(type);
            AppManager.Instance.EnableMenuUI(true);
            // Tints the drawer's menu icon white while this screen is active.
            AppManager.Instance.objDrawer.GetComponent<DrawerScript>().imgMenuIcon.color = Color.white;

            RequestMain();
            AppManager.Instance.EnableSpinnerUI(false);

            // Collects only generation 0 in optimized mode, then asks Unity to unload assets that
            // are no longer referenced.
            GC.Collect(0, GCCollectionMode.Optimized);
            Resources.UnloadUnusedAssets();
        }

        private void OnDisable()
        {
            if (!AppManager.Instance.bIsLoadingComplete)
                return;
            // On disable a full collection runs, again only once loading is complete.
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }


        /// <summary>
        /// Without a stored login response it logs out instead of requesting. Otherwise the success
        /// callback fills the UI only when ResultDao.IsSucess accepts the result; a rejected result
        /// or a transport failure leaves every frame as the previous load left it.
        /// </summary>
        public void RequestMain()
        {
            if (RequestManager.Instance.responseLoginDao == null)
            {
                AppManager.Instance.LogOut();
                return;
            }
            RequestDao requestDao = new RequestDao();
            requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            Debug.Log("<color=green>RequestMain requestDao</color> : " + requestDao.ToString());

            RequestManager.Instance.doPost(Constants.urlMain2, requestDao, (req, responseDao) =>
            {
                // Stored before the result is checked, so even an unsuccessful response replaces
                // the shared responseDao that other code reads from RequestManager.
                RequestManager.Instance.responseDao = responseDao;
                ResultDao result = responseDao.result;
                Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);

                if (ResultDao.IsSucess(result))
                {
                    AppManager.Instance.objDrawer.GetComponent<DrawerScript>().textName.text = responseDao.user.name;

                    frameUserInfo.textName.text = responseDao.user.name;
                    // The "n0" format groups thousands with no decimals, so 1234 is shown as
                    // "1,234" in cultures that use a comma separator.
                    frameBookInfo.textCntRead.text = responseDao.stemCamp.readProgress.progress.ToString("n0");
                    frameBookInfo.textTotalCntRead.text = responseDao.stemCamp.readProgress.total.ToString("n0");

                    frameMission.textCurCnt.text = responseDao.mission.inprocess.progress.ToString();
                    // The total carries a leading slash, so progress 3 of 10 shows as "3" beside
                    // "/10".
                    frameMission.textTotalCnt.text = string.Format("/{0}", responseDao.mission.inprocess.total);
                    // The fill graphic is hidden when progress is zero and shown for any other
                    // value.
                    frameMission.objFill.SetActive(responseDao.mission.inprocess.progress != 0);

                    // Progress 3 of total 10 gives 0.3. With a total of 0, a nonzero progress
                    // gives +Infinity, which takes the completed branch, while 0/0 gives NaN,
                    // which fails the comparison and takes the in-progress branch.
                    float fillAmount = ((float)responseDao.mission.inprocess.progress) / ((float)responseDao.mission.inprocess.total);
                    frameMission.objProgressbar.GetComponent<Slider>().value = fillAmount;

                    // Completed state: count text turns white, child 0 of the complete mark is
                    // hidden and child 1 is shown.
                    if(fillAmount >= 1)
                    {
                        frameMission.textCurCnt.color = Color.white;
                        frameMission.textTotalCnt.color = Color.white;
                        frameMission.objCompleteMark.SetActive(true);
                        frameMission.objCompleteMark.transform.GetChild(0).gameObject.SetActive(false);
                        frameMission.objCompleteMark.transform.GetChild(1).gameObject.SetActive(true);
                    }
                    else
                    {
                        // In progress, the count text is white from progress 5 upward and dark
                        // grey below it.
                        frameMission.textCurCnt.color = responseDao.mission.inprocess.progress >= 5 ? Color.white : Extention.hexToColor("#383838");
                        frameMission.textTotalCnt.color = responseDao.mission.inprocess.progress >= 5 ? Color.white : Extention.hexToColor("#383838");
                        frameMission.objCompleteMark.SetActive(true);
                        frameMission.objCompleteMark.transform.GetChild(0).gameObject.SetActive(true);
                        // The "+N" reward label is written only when the reward is nonzero; a zero
                        // reward leaves the label's earlier text in place.
                        if(responseDao.mission.reward != 0)
                            frameMission.objCompleteMark.transform.GetChild(0).GetChild(1).GetComponent<TextMeshProUGUI>().text = string.Format("+{0}", responseDao.mission.reward);
                        frameMission.objCompleteMark.transform.GetChild(1).gameObject.SetActive(false);
                    }

                    // Membership frame visibility follows bIsEnableMva; the period shows "~"
                    // before the ticket value, or the literal "empty" when the ticket is null or
                    // empty.
                    frameMembership.gameObject.SetActive(AppManager.Instance.bIsEnableMva);
                    frameMembership.textPeriod.text = !string.IsNullOrEmpty(responseDao.stemCamp.ticket) ? "~" + responseDao.stemCamp.ticket : "empty";

                    // A copy of the avatar is kept on RequestManager, and the user frame renders
                    // that stored copy.
                    RequestManager.Instance.avatar = responseDao.user.avatar.Copy();
                    frameUserInfo.SetAvatar(RequestManager.Instance.avatar);

                    frameFriendInfo.textCntTrophy.text = responseDao.myMatch.trophy.ToString("n0");
                    frameFriendInfo.textCntStar.text = responseDao.myMatch.star.ToString("n0");

                    // objPlay is null-checked so the friend frame can work without it, whereas
                    // btnMva is used directly when bIsEnableMva is true.
                    if (frameFriendInfo.objPlay != null)
                        frameFriendInfo.objPlay.SetActive(AppManager.Instance.bIsEnableMva);
                    // The MVA button handler is replaced only while bIsEnableMva is true, and its
                    // popup opens the external MVA view on ButtonTwoClick only.
                    if (AppManager.Instance.bIsEnableMva)
                    {
                        frameFriendInfo.btnMva.onClick.RemoveAllListeners();
                        frameFriendInfo.btnMva.onClick.AddListener(() =>
                        {
                            PopupManager.Instance.ShowPopup(this, ePopupType.MsgPopupTwoBtn, LocalizeData.GetString("popup_open_mva"), (sender, result) =>
                            {
                                if (result == ePopupTypeResult.ButtonTwoClick)
                                {
                                    Extention.OpneMVA();
                                }
                            }, null, null);
                        });
                    }


                    // bookshelf
                    if (responseDao.welcomeGuide.sample != null)
                    {
                        // A welcome-guide sample takes precedence over the most recent book and
                        // hides the series frame. When neither is present, the book and series
                        // frames keep whatever an earlier load set.
                        frameSeries.gameObject.SetActive(false);

                        frameBook.SetData(responseDao.welcomeGuide.sample, true);
                        frameBook.itemDetail.imageLoader.GetComponent<Button>().onClick.RemoveAllListeners();
                        frameBook.itemDetail.imageLoader.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            AppManager.Instance.PlayEffect("sound_common_button_default_in");
                            AppManager.Instance.selectedBookItemDao = responseDao.welcomeGuide.sample;
                            // Closing the detail popup hides it and calls RequestMain again, so
                            // the screen reloads with updated progress.
                            AppManager.Instance.ShowBookDetailPopup(true, false, () =>
                            {
                                AppManager.Instance.ShowBookDetailPopup(false, false);
                                RequestMain();
                            });
                        });
                        // The guide button is rebound only when the URL is non-empty; otherwise
                        // any handler from an earlier load stays attached.
                        if (!string.IsNullOrEmpty(responseDao.welcomeGuide.url))
                        {
                            frameBook.objGuideView.GetComponent<Button>().onClick.RemoveAllListeners();
                            frameBook.objGuideView.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                AppManager.Instance.PlayEffect("sound_common_button_default_in");
                                AppManager.Instance.webviewUrl = responseDao.welcomeGuide.url;
                                Application.OpenURL(AppManager.Instance.webviewUrl);
                            });
                        }
                    }
                    else if (!string.IsNullOrEmpty(responseDao.myRecently.title))
                    {
                        // The recent book is shown only when there is no sample and its title is
                        // non-empty.
                        frameBook.SetData(responseDao.myRecently);
                        frameBook.itemDetail.imageLoader.GetComponent<Button>().onClick.RemoveAllListeners();
                        frameBook.itemDetail.imageLoader.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            AppManager.Instance.PlayEffect("sound_common_button_default_in");
                            AppManager.Instance.selectedBookItemDao = responseDao.myRecently;
                            AppManager.Instance.ShowBookDetailPopup(true, false, () =>
                            {
                                AppManager.Instance.ShowBookDetailPopup(false, false);
                                RequestMain();
                            });
                        });

                        // The series frame is shown before the lookup, so if the ISBN is not in
                        // AppManager.bookList, its texts, badge and click handler keep their
                        // previous values.
                        frameSeries.gameObject.SetActive(true);
                        string _isbn = responseDao.myRecently.isbn;
                        // Searches the app-wide book list for an exact ISBN match to recover
                        // series and topic names, which are not taken from myRecently.
                        int indexOf = AppManager.Instance.bookList.FindIndex((book) => { return book.isbn.Equals(_isbn); });
                        if (indexOf != -1)
                        {
                            BookItemDao myRecentlyBook = AppManager.Instance.bookList[indexOf];
                            string _seriesName = myRecentlyBook.seriesName;
                            string _topicName = myRecentlyBook.topicName;
                            frameSeries.textSeriesName.text = _seriesName;
                            frameSeries.textTopicName.text = _topicName;
                            // The badge is loaded only when a series with exactly the same name
                            // exists in seriesList.
                            int indexOfSeries = AppManager.Instance.seriesList.FindIndex((s) => { return s.name.Equals(_seriesName); });
                            if (indexOfSeries != -1)
                            {
                                frameSeries.imgSeries.GetCoverImg(AppManager.Instance.seriesList[indexOfSeries].badge);
                            }
                            frameSeries.GetComponent<Button>().onClick.RemoveAllListeners();
                            frameSeries.GetComponent<Button>().onClick.AddListener(() =>
                            {
                                AppManager.Instance.EnableSpinnerUI(true);
                                AppManager.Instance.PlayEffect("sound_common_button_default_in");
                                // The series name is lower-cased for selectSeriesName, while the
                                // topic lookup below matches the stored name exactly.
                                AppManager.Instance.selectSeriesName = _seriesName.ToLower();
                                int indexOfTopic = AppManager.Instance.topicList.FindIndex((t) => { return t.name.Equals(_topicName); });
                                // The topic index is shifted by one, so a missing topic (-1)
                                // becomes 0 and the first topic becomes 1 before it is passed to
                                // ClickSearch.
                                AppManager.Instance.indexTopic = indexOfTopic + 1;
                                AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickSearch(AppManager.Instance.indexTopic);
                            });
                        }
                    }

                    // weekmore
                    if (responseDao.weekMore.weekComplete != 0)
                    {
                        // Hiding runs only when weekComplete is nonzero, and the loop below
                        // re-activates one slot per week book, so in effect only slots past the
                        // list's count end up hidden.
                        foreach (var book in frameWeekMore.books)
                            book.SetActive(false);
                    }
                    bool bIsAllCompete = true;
                    for (int i = 0; i < responseDao.weekMore.weekBooks.Count; i++)
                    {
                        // Declared inside the loop so each click handler captures its own book
                        // rather than the last one.
                        BookItemDao _bookItemDao = responseDao.weekMore.weekBooks[i];
                        frameWeekMore.books[i].SetActive(true);
                        frameWeekMore.books[i].GetComponent<BookItem>().imageLoader.GetCoverImg(_bookItemDao.cover);
                        frameWeekMore.books[i].GetComponent<BookItem>().objComplete.SetActive(_bookItemDao.complete != 0);
                        frameWeekMore.books[i].GetComponent<Button>().onClick.RemoveAllListeners();
                        frameWeekMore.books[i].GetComponent<Button>().onClick.AddListener(() =>
                        {
                            AppManager.Instance.PlayEffect("sound_common_button_default_in");
                            AppManager.Instance.selectedBookItemDao = _bookItemDao;
                            AppManager.Instance.ShowBookDetailPopup(true, false, () =>
                            {
                                AppManager.Instance.ShowBookDetailPopup(false, false);
                                RequestMain();
                            });
                        });
                        // Latches false at the first incomplete book; an empty week list leaves it
                        // true and so shows the completed state.
                        if (bIsAllCompete)
                            bIsAllCompete = _bookItemDao.complete != 0;
                    }
                    // A nonzero weekComplete shows the next-course view, hides both status objects
                    // and binds the course button to the drawer calendar. Otherwise books marked
                    // 1, 1, 0 show objContinue and books marked 1, 1, 1 show objComplete.
                    frameWeekMore.objNextCourse.SetActive(responseDao.weekMore.weekComplete != 0);
                    if (!frameWeekMore.objNextCourse.activeSelf)
                    {
                        frameWeekMore.objComplete.SetActive(bIsAllCompete);
                        frameWeekMore.objContinue.SetActive(!bIsAllCompete);
                    }
                    else
                    {
                        frameWeekMore.objComplete.SetActive(false);
                        frameWeekMore.objContinue.SetActive(false);
                        frameWeekMore.objMyCourseBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                        frameWeekMore.objMyCourseBtn.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            AppManager.Instance.PlayEffect("sound_common_button_default_in");
                            AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickMyCalendar();
                        });
                    }


                    // exploremore
                    frameExploreMore.textTitle.text = responseDao.exploreMore.title;
                    Debug.Log("<color=green>exploreMore bookList Count </color> : " + responseDao.exploreMore.booklist.Count);
                    // Books beyond the available slots are skipped, and slots past the list's
                    // count are not deactivated here, so they keep earlier content.
                    for (int i = 0; i < responseDao.exploreMore.booklist.Count; i++)
                    {
                        if (i < frameExploreMore.books.Count)
                        {
                            BookItemDao _bookItemDao = responseDao.exploreMore.booklist[i];
                            frameExploreMore.books[i].SetActive(true);
                            frameExploreMore.books[i].GetComponent<BookItem>().imageLoader.GetCoverImg(_bookItemDao.cover);
                            frameExploreMore.books[i].GetComponent<BookItem>().objComplete.SetActive(_bookItemDao.complete != 0);
                            // Alpha is reset to fully opaque for every filled slot.
                            frameExploreMore.books[i].GetComponent<CanvasGroup>().alpha = 1.0f;
                            frameExploreMore.books[i].GetComponent<Button>().onClick.RemoveAllListeners();
                            frameExploreMore.books[i].GetComponent<Button>().onClick.AddListener(() =>
                            {
                                AppManager.Instance.PlayEffect("sound_common_button_default_in");
                                AppManager.Instance.selectedBookItemDao = _bookItemDao;
                                AppManager.Instance.ShowBookDetailPopup(true, false, () =>
                                {
                                    AppManager.Instance.ShowBookDetailPopup(false, false);
                                    RequestMain();
                                });
                            });
                        }
                    }
                    // The more button maps the last explore book to its series and topic through
                    // the same bookList and topicList lookups as the series frame. With an empty
                    // list or an unknown ISBN it only turns the spinner back off.
                    frameExploreMore.objMoreBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                    frameExploreMore.objMoreBtn.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AppManager.Instance.EnableSpinnerUI(true);
                        AppManager.Instance.PlayEffect("sound_common_button_default_in");
                        if (responseDao.exploreMore.booklist.Count == 0)
                        {
                            AppManager.Instance.EnableSpinnerUI(false);
                            return;
                        }
                        int lastIdx = responseDao.exploreMore.booklist.Count - 1;
                        BookItemDao _ItemBookDao = responseDao.exploreMore.booklist[lastIdx];
                        string _isbn = _ItemBookDao.isbn;
                        int indexOf = AppManager.Instance.bookList.FindIndex((book) => { return book.isbn.Equals(_isbn); });
                        if (indexOf != -1)
                        {
                            BookItemDao exploreMoreBook = AppManager.Instance.bookList[indexOf];
                            string _seriesName = exploreMoreBook.seriesName;
                            string _topicName = exploreMoreBook.topicName;
                            AppManager.Instance.selectSeriesName = _seriesName.ToLower();
                            int indexOfTopic = AppManager.Instance.topicList.FindIndex((t) => { return t.name.Equals(_topicName); });
                            AppManager.Instance.indexTopic = indexOfTopic + 1;
                            AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickSearch(AppManager.Instance.indexTopic);
                        }
                        else
                        {
                            AppManager.Instance.EnableSpinnerUI(false);
                        }
                    });

                    // otherbooks
                    if (responseDao.otherBooks.Count != 0)
                    {
                        // The grid layout is refreshed before the new data is set; an empty list
                        // hides the whole frame instead.
                        frameOtherBooks.gameObject.SetActive(true);
                        frameOtherBooks.RefleshGridLayout();
                        frameOtherBooks.SetData(responseDao.otherBooks);
                    }
                    else
                    {
                        frameOtherBooks.gameObject.SetActive(false);
                    }
                }

            }, (req, res) =>
            {
            });
        }

        /// <summary>
        /// When the app resumes (pauseStatus false), the other-books grid layout is rebuilt;
        /// pausing does nothing.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if(pauseStatus == false)
            {
                frameOtherBooks.RefleshGridLayout();
            }
        }

        /// <summary>
        /// Shows the same quit confirmation as the button wired in Start, without playing a sound;
        /// only ButtonTwoClick quits.
        /// </summary>
        public void ClickQuit()
        {
            PopupManager.Instance.ShowPopup(this, ePopupType.AppQuitCancel, null, (sender, result) =>
            {
                if (result == ePopupTypeResult.ButtonTwoClick)
                    AppManager.Instance.AppQuit();
            }, null, null);
        }

    }
}
