/*
 * Builds the main home screen from one server request. Once app loading is complete, each enable
 * posts the stored access key to the main endpoint, and a successful reply fills the user,
 * progress, friend, featured-book, calendar or interest, and other-book panels. Button handlers
 * are rebuilt on each reply with RemoveAllListeners before AddListener, so repeated refreshes do
 * not stack callbacks. Closing the book-detail popup opened from the featured book calls
 * RequestMain again, so the screen reloads itself. Start wires the quit button and the scroll fade
 * indicators once, and enable and disable also trigger garbage collection and asset unloading.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using QuokkaIndieStudio.DrawingUITexture;
using Newtonsoft.Json;
using BestHTTP;
using Cysharp.Threading.Tasks;
using Lorleria.Http;
using System;

namespace Lorleria
{
    public class MainScript : MonoBehaviour
    {
        /// <summary>
        /// Screen identity passed to AppManager.SetCurrentScreen on every enable after loading is
        /// complete.
        /// </summary>
        public eScreenType type;

        /// <summary>
        /// Panels set in the inspector; each one is filled from a different section of the same
        /// main response.
        /// </summary>
        [SerializeField] Main.FrameBook frameBook;
        [SerializeField] Main.FrameBookInfo frameBookInfo;
        [SerializeField] Main.FrameWordInfo frameWordInfo;
        [SerializeField] Main.FrameUserInfo frameUserInfo;
        [SerializeField] Main.FrameFriends frameFriendInfo;
        [SerializeField] Main.FrameMyCalendar frameMyCalendar;
        [SerializeField] Main.FrameInterested frameInterested;
        [SerializeField] Main.FrameOtherBooks frameOtherBooks;

        [SerializeField] GameObject objBtnQuit;

        // Start is called before the first frame update
        void Start()
        {
            // True only for Windows and macOS players and editors; on every other platform the
            // quit button is hidden, though its click handler is still attached below.
            bool enabled = (Application.platform == RuntimePlatform.WindowsPlayer|| Application.platform == RuntimePlatform.OSXPlayer|| Application.platform == RuntimePlatform.WindowsEditor|| Application.platform == RuntimePlatform.OSXEditor);
            objBtnQuit.SetActive(enabled);
            // Plays the close sound, then asks for confirmation; only ButtonTwoClick quits, and
            // every other popup result is ignored.
            objBtnQuit.GetComponent<Button>().onClick.AddListener(() => {
                AppManager.Instance.PlayEffect("sound_common_button_default_close");
                PopupManager.Instance.ShowPopup(this, ePopupType.AppQuitCancel, null, (object sender, ePopupTypeResult result) => {
                    switch (result)
                    {
                        case ePopupTypeResult.ButtonTwoClick:
                            AppManager.Instance.AppQuit();
                            break;
                    }
                });
            });

            // Normalized x runs from 0 at the left edge to 1 at the right edge, so each fade shows
            // while content remains on that side. For example, pos.x 0.5 shows both fades, and
            // pos.x 0 shows only the right one; the 0.01 and 0.99 margins hide a fade when the
            // view is at or very near that end.
            frameOtherBooks.GetComponent<ScrollRect>().onValueChanged.AddListener((pos)=> {
                frameOtherBooks.objFadeLeft.SetActive(pos.x > 0.01f);
                frameOtherBooks.objFadeRight.SetActive(pos.x < 0.99f);
            });

            // Same fade rule as the other-books strip, applied to the interested list.
            frameInterested.GetComponent<ScrollRect>().onValueChanged.AddListener((pos)=> {
                frameInterested.objFadeLeft.SetActive(pos.x > 0.01f);
                frameInterested.objFadeRight.SetActive(pos.x < 0.99f);
            });
        }

        void OnEnable()
        {
            // Skips all setup and the request while the app is still loading, so enabling during
            // startup sends nothing.
            if (AppManager.Instance.bIsLoadingComplete == false) return;
            AppManager.Instance.EnableSpinnerUI(true);
            AppManager.Instance.SetCurrentScreen(type);
            AppManager.Instance.EnableMenuUI(true);
            // Sets the drawer menu icon to white on this screen.
            AppManager.Instance.objDrawer.GetComponent<DrawerScript>().imgMenuIcon.color = Color.white;

            RequestMain();

            AppManager.Instance.EnableSpinnerUI(false);

            // Forces a generation-0 collection and then unloads assets that nothing references any
            // longer.
            System.GC.Collect(0, System.GCCollectionMode.Forced);
            Resources.UnloadUnusedAssets();
        }

        private void OnDisable()
        {
            // Uses the same loading guard as OnEnable; on disable a full collection is run before
            // unloading unused assets.
            if (AppManager.Instance.bIsLoadingComplete == false) return;
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Posts the main request, and on success writes every home-screen panel from the reply; it
        /// is called on enable and again when the featured book's detail popup closes.
        /// </summary>
        public void RequestMain()
        {
            RequestDao _RequestDao = new RequestDao();

            // Reads the account from the login response, so this must run only after login has
            // stored that response.
            _RequestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;

            Debug.Log("<color=green>RequestMain requestDao</color> : " + _RequestDao.ToString());
 
            // The second callback handles failure and is empty, so a failed request leaves every
            // panel showing its previous values.
            RequestManager.Instance.doPost(Constants.urlMain, _RequestDao, (res, responseDao) =>
            {
                // The reply is stored on RequestManager before the result is checked, so a
                // non-success reply also replaces the stored one.
                RequestManager.Instance.responseDao = responseDao;
                ResultDao _ResultDao = responseDao.result;
                Debug.Log("<color=green>result resultMsg </color> : " + _ResultDao.message);
                Debug.Log("<color=green>result resultCode</color> : " + _ResultDao.resultCode);
                // All UI changes below happen only when the result counts as a success.
                if (ResultDao.IsSucess(_ResultDao))
                {
                    AppManager.Instance.objDrawer.GetComponent<DrawerScript>().textName.text = responseDao.user.name;
                    frameUserInfo.textName.text = responseDao.user.name;
                    // "n0" formats with group separators and no decimals; for example, 12345
                    // becomes "12,345" under an English culture.
                    frameBookInfo.textCntRead.text = responseDao.stemCamp.readProgress.progress.ToString("n0");
                    frameBookInfo.textTotalCntRead.text = responseDao.stemCamp.readProgress.total.ToString("n0");
                    frameBookInfo.textCntSeries.text = responseDao.stemCamp.seriesProgress.progress.ToString("n0");
                    frameBookInfo.textTotalCntSeries.text = responseDao.stemCamp.seriesProgress.total.ToString("n0");
                    frameWordInfo.textCntWord.text = responseDao.stemCamp.wordProgress.progress.ToString("n0");
                    frameWordInfo.textTotalCntWord.text = responseDao.stemCamp.wordProgress.total.ToString("n0");

                    // The avatar is copied into RequestManager, and that stored copy is the one
                    // shown in the user panel.
                    RequestManager.Instance.avatar = responseDao.user.avatar.Copy();
                    frameUserInfo.SetAvatar(RequestManager.Instance.avatar);

                    frameFriendInfo.textCntFriend.text = responseDao.myMatch.friendsCount.ToString("n0");
                    frameFriendInfo.textCntUser.text = responseDao.myMatch.userCount.ToString("n0");
                    frameFriendInfo.textCntTrophy.text = responseDao.myMatch.trophy.ToString("n0");
                    frameFriendInfo.textCntStar.text = responseDao.myMatch.star.ToString("n0");
                    // The MVA button is rewired only when the flag is on; when it is off, any
                    // listener attached by an earlier reply stays in place.
                    if (AppManager.Instance.bIsEnableMva)
                    {
                        frameFriendInfo.btnMva.onClick.RemoveAllListeners();
                        frameFriendInfo.btnMva.onClick.AddListener(() => {

                            // Shows a two-button confirmation, and only the second button opens
                            // it.
                            PopupManager.Instance.ShowPopup(this, ePopupType.MsgPopupTwoBtn, LocalizeData.GetString("popup_open_mva"), (object sender, ePopupTypeResult result) => {
                                switch (result)
                                {
                                    case ePopupTypeResult.ButtonTwoClick:
                                        Extention.OpneMVA();
                                        break;
                                }
                            });
                        });
                    }

                    // The featured book prefers the welcome sample and falls back to the most
                    // recently viewed book when its title is non-empty. If neither applies, the
                    // frame keeps whatever an earlier reply put there.
                    if(responseDao.welcomeGuide.sample != null)
                    {
                        frameBook.SetData(responseDao.welcomeGuide.sample, true);

                        frameBook.itemDetail.imageLoader.GetComponent<Button>().onClick.RemoveAllListeners();
                        frameBook.itemDetail.imageLoader.GetComponent<Button>().onClick.AddListener(() => {
                            AppManager.Instance.PlayEffect("sound_common_button_default_in");

                            // The closure captures this reply's responseDao, so a click selects
                            // the book from the reply that wired the handler.
                            AppManager.Instance.selectedBookItemDao = responseDao.welcomeGuide.sample;
                            // The close callback hides the popup and calls RequestMain, which
                            // refreshes the whole screen after the user leaves the detail view.
                            AppManager.Instance.ShowBookDetailPopup(true, false, ()=>{
                                AppManager.Instance.ShowBookDetailPopup(false, false);
                                RequestMain();
                            }); 
                        });

                        // The guide button is rewired only when a URL is present; otherwise a
                        // listener from an earlier reply stays attached.
                        if (string.IsNullOrEmpty(responseDao.welcomeGuide.url) == false)      // 가이드 영상 보기 버튼
                        {
                            frameBook.objGuideView.GetComponent<Button>().onClick.RemoveAllListeners();
                            frameBook.objGuideView.GetComponent<Button>().onClick.AddListener(() => {
                                AppManager.Instance.PlayEffect("sound_common_button_default_in");

                                // The URL is stored on AppManager and then opened with the
                                // platform's OpenURL.
                                AppManager.Instance.webviewUrl = responseDao.welcomeGuide.url;
                                Application.OpenURL(AppManager.Instance.webviewUrl);
                            });
                        }
                    }
                    else if (string.IsNullOrEmpty(responseDao.myRecently.title) == false)
                    {
                        frameBook.SetData(responseDao.myRecently);      // 마지막으로 본 책 노출

                        frameBook.itemDetail.imageLoader.GetComponent<Button>().onClick.RemoveAllListeners();
                        frameBook.itemDetail.imageLoader.GetComponent<Button>().onClick.AddListener(() => {
                            AppManager.Instance.PlayEffect("sound_common_button_default_in");

                            AppManager.Instance.selectedBookItemDao = responseDao.myRecently;
                            AppManager.Instance.ShowBookDetailPopup(true, false, ()=>{
                                AppManager.Instance.ShowBookDetailPopup(false, false);
                                RequestMain();
                            }); 
                        });
                    }

                    // A calendar mission selects the calendar frame; otherwise a non-empty
                    // interested list selects that frame. When neither is present, both frames
                    // keep their previous visibility.
                    if (responseDao.calendar.mission != null)
                    {
                        frameInterested.gameObject.SetActive(false);
                        frameMyCalendar.gameObject.SetActive(true);

                        // Mission counts use plain ToString, unlike the "n0" group-separated
                        // counts above.
                        frameMyCalendar.textCntMission.text = responseDao.calendar.mission.progress.ToString();
                        frameMyCalendar.textTotalCntMission.text = responseDao.calendar.mission.total.ToString();

                        frameMyCalendar.objTopArea.GetComponent<Button>().onClick.RemoveAllListeners();
                        frameMyCalendar.objTopArea.GetComponent<Button>().onClick.AddListener(() => {
                            AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickMyCalendar();
                        });

                        // The number of slots comes from the inspector. Reply entries past the
                        // last slot are dropped, and slots past the last entry are hidden; for
                        // example, 5 slots and 3 books show slots 0 to 2 and hide 3 and 4. An
                        // empty array skips the loop, so the slots keep their earlier state.
                        if(responseDao.calendar.readBooks.Length >= 1)
                        {
                            for (int i = 0; i < frameMyCalendar.readBooks.Count; i++)
                            {
                                if (i < responseDao.calendar.readBooks.Length)
                                {
                                    frameMyCalendar.readBooks[i].gameObject.SetActive(true);

                                    var _item = frameMyCalendar.readBooks[i];
                                    // Each slot gets its own new BookItemDao built from the reply
                                    // entry.
                                    _item.daoBookData = new BookItemDao().CopySimpleBookItemDao(responseDao.calendar.readBooks[i]);
                                    _item.imageLoader.gameObject.SetActive(true);
                                    _item.imageLoader.GetCoverImg(_item.daoBookData.cover);
                                    _item.textBookName.text = _item.daoBookData.title;

                                    // The lock shows when use is 0. The complete marker is updated
                                    // only when use is 1, so for other values it keeps whatever
                                    // state the reused slot had before.
                                    _item.objLock.SetActive(_item.daoBookData.use == 0);
                                    if(_item.daoBookData.use == 1)      // 구매한 책이면
                                    {
                                        _item.objComplete.SetActive(_item.daoBookData.complete > 0);
                                    }

                                    _item.GetComponent<Button>().onClick.RemoveAllListeners();
                                    // _item is declared inside the loop, so each closure captures
                                    // its own slot rather than the last one.
                                    _item.GetComponent<Button>().onClick.AddListener(() => {
                                        AppManager.Instance.PlayEffect("sound_common_button_default_in");

                                        Debug.Log("book name " + _item.daoBookData.title);
                                        AppManager.Instance.selectedBookItemDao = _item.daoBookData;
                                        // No close callback is passed here, so closing this popup
                                        // does not reload the screen, unlike the featured book.
                                        AppManager.Instance.ShowBookDetailPopup(true);
                                    });
                                }
                                else
                                {
                                    frameMyCalendar.readBooks[i].gameObject.SetActive(false);
                                }
                            }
                        }

                        // Applies the same slot, lock and closure rules as the read-books loop,
                        // this time to the week's books.
                        if (responseDao.calendar.weekBooks.Length >= 1)
                        {
                            for (int i = 0; i < frameMyCalendar.weekBooks.Count; i++)
                            {
                                if (i < responseDao.calendar.weekBooks.Length)
                                {
                                    frameMyCalendar.weekBooks[i].gameObject.SetActive(true);

                                    var _item = frameMyCalendar.weekBooks[i];
                                    _item.daoBookData = new BookItemDao().CopySimpleBookItemDao(responseDao.calendar.weekBooks[i]);
                                    _item.imageLoader.gameObject.SetActive(true);
                                    _item.imageLoader.GetCoverImg(_item.daoBookData.cover);
                                    _item.textBookName.text = _item.daoBookData.title;

                                    _item.objLock.SetActive(_item.daoBookData.use == 0);
                                    if(_item.daoBookData.use == 1)      // 구매한 책이면
                                    {
                                        _item.objComplete.SetActive(_item.daoBookData.complete > 0);
                                    }

                                    _item.GetComponent<Button>().onClick.RemoveAllListeners();
                                    _item.GetComponent<Button>().onClick.AddListener(() => {
                                        AppManager.Instance.PlayEffect("sound_common_button_default_in");

                                        Debug.Log("book name " + _item.daoBookData.title);
                                        AppManager.Instance.selectedBookItemDao = _item.daoBookData;
                                        AppManager.Instance.ShowBookDetailPopup(true);
                                    });
                                }
                                else
                                {
                                    frameMyCalendar.weekBooks[i].gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                    else if (responseDao.interested.Count > 0)
                    {
                        frameMyCalendar.gameObject.SetActive(false);
                        frameInterested.gameObject.SetActive(true);

                        frameInterested.SetData(responseDao.interested);
                    }

                    // The other-books strip shows only for a non-empty list, and its grid layout
                    // is refreshed before the new items are set.
                    if (responseDao.otherBooks.Count > 0)
                    {
                        frameOtherBooks.gameObject.SetActive(true);

                        frameOtherBooks.RefleshGridLayout();
                        frameOtherBooks.SetData(responseDao.otherBooks);
                    }
                    else
                    {
                        frameOtherBooks.gameObject.SetActive(false);
                    }
                }
            },
            (req, res) =>
            {
                
            });
        }

        /// <summary>
        /// Shows the same quit confirmation as the quit button's listener, but without playing the
        /// close sound first.
        /// </summary>
        public void ClickQuit()
        {
            PopupManager.Instance.ShowPopup(this, ePopupType.AppQuitCancel, null, (object sender, ePopupTypeResult result) => {
                    switch (result)
                    {
                        case ePopupTypeResult.ButtonTwoClick:
                            AppManager.Instance.AppQuit();
                            break;
                    }
                });
        }

        
    }
}
