/*
 * Drives a book detail popup. When it is enabled it posts a detail request for the book held in
 * AppManager.selectedBookItemDao, and the response fills the cover, counts, like state and action
 * buttons through SetBookData, then rebuilds two horizontal lists of related books, one for the
 * series and one for the topic. Every action button is rebound per book with a closure over that
 * book's record. Those closures write the chosen book, resource URL, version and path into shared
 * AppManager fields, may run one or two downloads through the DownloadScript under
 * objPopupDownloading, and then switch screens. Picking a book in either list repeats the detail
 * request for that book, so the popup is refilled in place, while curBookIdx and likeFlag carry
 * the shown book's id and like state between calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria
{
    /// <summary>
    /// Sits on the popup object. Unity calls Start once, and OnEnable and OnDisable each time the
    /// popup is shown or hidden. Nothing in OnEnable or OnDisable runs until AppManager reports
    /// that loading is complete.
    /// </summary>
    public class BookDetailScript : MonoBehaviour
    {
        /// <summary>
        /// Screen id passed to AppManager.SetCurrentScreen every time the popup is enabled.
        /// </summary>
        public eScreenType type;
        public GameObject objBackBtn;
        /// <summary>
        /// View holder for the detail panel. SetBookData writes into its texts and objects and
        /// rebinds its buttons. Its IsNeedBookData and IsNeedQuizDiagramData checks decide which
        /// downloads a button must run before it changes screen.
        /// </summary>
        public Main.BookItemDetail bookDetail;
        /// <summary>
        /// Button that opens the read tooltip. Start binds it once, not per book.
        /// </summary>
        [SerializeField] private GameObject objBtnRead;
        [SerializeField] private GameObject objTooltipRead;
        /// <summary>
        /// Tooltip shown when the like area is pressed for a book whose complete value is 0.
        /// </summary>
        [SerializeField] private GameObject objTooltipLike;
        /// <summary>
        /// Series list frame. LoadSeriesListLoopScrollRect and CoSeriesList fill its scroll
        /// controller, navigation bar, counters and items.
        /// </summary>
        [SerializeField] private Main.FrameSeries frameSeries;
        /// <summary>
        /// Topic list frame, filled by LoadTopicListLoopScrollRect. It uses the same
        /// Main.FrameSeries type as the series frame.
        /// </summary>
        [SerializeField] private Main.FrameSeries frameTopic;
    
        /// <summary>
        /// Popup root with a CanvasGroup. Its alpha is set to 0 whenever a detail request starts
        /// and to 1 only in a successful response, so the previous book's content is hidden while a
        /// reload is pending.
        /// </summary>
        [SerializeField] private Transform tfPopup;

        /// <summary>
        /// Id of the book currently shown, set by SetBookData. The list loaders drop the entry with
        /// this id, and the like handler sends it. It stays 0 until the first successful response.
        /// </summary>
        private int curBookIdx = 0;
    
        /// <summary>
        /// Binds the read tooltip button once. The tooltip's close button is rebound on each open,
        /// and calling RemoveAllListeners before each AddListener leaves exactly one handler on it.
        /// </summary>
        private void Start()
        {
            objTooltipRead.SetActive(false);
            objBtnRead.GetComponent<Button>().onClick.RemoveAllListeners();
            objBtnRead.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                objTooltipRead.SetActive(true);
                
                // The close button must be the first child of the tooltip's first child. If that
                // hierarchy changes, this lookup breaks.
                var btnClose = objTooltipRead.transform.GetChild(0).GetChild(0).GetComponent<Button>();
                btnClose.onClick.RemoveAllListeners();
                btnClose.onClick.AddListener(() =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
                    objTooltipRead.SetActive(false);
                });
            });
        }

        /// <summary>
        /// Runs every time the popup is shown. An enable that happens before AppManager finishes
        /// loading plays no sound and sends no request.
        /// </summary>
        private void OnEnable()
        {
            if (AppManager.Instance.bIsLoadingComplete == false)
            {
                return;
            }
            
            AppManager.Instance.PlayEffectNoOneShot("sound_lobby_sfx_profile_popup", 0.5f);
            
            // Tooltips left open for the previous book are closed and the popup is made
            // transparent. RequestBookDetail's success callback makes it visible again.
            objTooltipRead.SetActive(false);
            objTooltipLike.SetActive(false);
            tfPopup.GetComponent<CanvasGroup>().alpha = 0f;
            
            AppManager.Instance.SetCurrentScreen(type);
            
            // Reads selectedBookItemDao without a null check, so a book must have been selected
            // before the popup is enabled.
            Debug.Log($"BookDetailScript selectedBookItemDao idx {AppManager.Instance.selectedBookItemDao.idx} title {AppManager.Instance.selectedBookItemDao.title}");
            
            // An idx of 0 counts as "no numeric id", so the isbn string is sent instead. Otherwise
            // the number is sent as text and RequestBookDetail parses it back, so idx 57 becomes
            // "57" and then 57 again.
            var bookIdx = AppManager.Instance.selectedBookItemDao.idx == 0
                ? AppManager.Instance.selectedBookItemDao.isbn
                : AppManager.Instance.selectedBookItemDao.idx.ToString();
            
            RequestBookDetail(bookIdx);
        }
    
        /// <summary>
        /// Uses the same loading guard as OnEnable. It releases the cover image and disables each
        /// series item that is not null. Topic items are not touched here.
        /// </summary>
        private void OnDisable()
        {
            if (AppManager.Instance.bIsLoadingComplete == false)
            {
                return;
            }
            
            bookDetail.imageLoader.DestroyCoverImg();
            foreach (var item in frameSeries.books)
            {
                if (item != null)
                {
                    item.DisableItem();
                }
            }
        }

        /// <summary>
        /// Applies one book record to the panel and rebinds every action button. Each handler
        /// captures _data, so it acts on the book that was shown when it was bound.
        /// RemoveAllListeners before every AddListener stops an earlier book's handler from firing
        /// as well after a reload.
        /// </summary>
        public void SetBookData(Http.BookItemDao _data)
        {
            //key 가 있으면 상세에 topic 정보 보여줌
            //key 없으면 상세에 topic 정보 닫기
            var _idx = AppManager.Instance.bookList.FindIndex(book => book.isbn.Equals(_data.isbn));
            
            // The topic row appears only when a book with the same isbn is found in
            // AppManager.bookList, and its name comes from that entry rather than from _data. When
            // there is no match, FindIndex returns -1 and the row's parent is hidden.
            if (_idx != -1)
            {
                var topicName = AppManager.Instance.bookList[_idx].topicName;
                bookDetail.textTopic.text = topicName;
                bookDetail.textTopic.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                bookDetail.textTopic.transform.parent.gameObject.SetActive(false);
            }
            
            // RequestBookDetail calls SetBookData before the list loaders, so this id is already
            // set when they remove the shown book from the series and topic lists.
            curBookIdx = _data.idx;
            // The sample mark is always hidden in this panel, whatever the record holds.
            bookDetail.objSampleMark.SetActive(false);
            bookDetail.imageLoader.GetCoverImg(_data.cover);
            // The read and like counts show the record's values. The like count is overwritten
            // later only by a successful like response.
            bookDetail.textReadCnt.text = _data.readCount.ToString();
            bookDetail.textLikeCnt.text = _data.likeCount.ToString();

            // Cached so the like handler can flip it: a stored 1 sends 0 and a stored 0 sends 1.
            // After this point only RequestBookLike's success callback changes it.
            likeFlag = _data.like;
            bookDetail.objLike.SetActive(likeFlag == 1);

            objTooltipLike.SetActive(false);
            // Made interactable on every load because the like handler disables it while a request
            // is in flight. RequestBookLike's success callback turns it back on.
            bookDetail.objLayoutLikeRead.GetComponent<Button>().interactable = true;
            bookDetail.objLayoutLikeRead.GetComponent<Button>().onClick.RemoveAllListeners();
            bookDetail.objLayoutLikeRead.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                // A like is sent only when complete is greater than 0. Otherwise the like tooltip
                // opens, with its close button found at the same child path as the read tooltip's
                // close button.
                if (_data.complete > 0)
                {
                    objTooltipLike.SetActive(false);
                    bookDetail.objLayoutLikeRead.GetComponent<Button>().interactable = false;
                    
                    AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                    // The toggle is computed from the cached likeFlag, not from _data.like, so a
                    // second press after a successful response sends the opposite of the server's
                    // last answer.
                    var like = likeFlag == 0 ? 1 : 0;
                    RequestBookLike(curBookIdx, like);
                }
                else
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                    objTooltipLike.SetActive(true);
                
                    var btnClose = objTooltipLike.transform.GetChild(0).GetChild(0).GetComponent<Button>();
                    btnClose.onClick.RemoveAllListeners();
                    btnClose.onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
                        objTooltipLike.SetActive(false);
                    });
                }
            });

            // Surrounding whitespace is trimmed from the title before display. The author is shown
            // exactly as received.
            bookDetail.textBookName.text = _data.title.Trim();
            bookDetail.textAuth.text = _data.author;
            // Each info row is shown only when its text is non-empty. The shared parent two levels
            // above the ATOS text is hidden only when both ATOS and series name are empty.
            // _data.series must not be null for these reads.
            bookDetail.textAtos.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(_data.atos));
            bookDetail.textAtos.text = _data.atos;
            bookDetail.textSeries.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(_data.series.name));
            bookDetail.textSeries.text = _data.series.name;
            bookDetail.textAtos.transform.parent.parent.gameObject.SetActive(!string.IsNullOrEmpty(_data.atos) || !string.IsNullOrEmpty(_data.series.name));

            // The progress bar is hidden when readRate is exactly 0 and shown for any other value.
            bookDetail.objProgressbar.SetActive(_data.readRate != 0);

            // Sets the button states for this record. The download handler below calls SetButton
            // again after its downloads finish, so the buttons are re-evaluated once files are
            // stored.
            bookDetail.SetButton(_data, false);

            bookDetail.objBtnLearnMore.GetComponent<Button>().onClick.RemoveAllListeners();
            bookDetail.objBtnLearnMore.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                // Opens the record's learnMoreUrl through the platform's URL handler.
                Application.OpenURL(_data.learnMoreUrl);
            });
            
            // With MVA enabled, the word button opens a two-button message popup, and only a press
            // on the second button calls Extention.OpneMVA. With MVA disabled, the button is
            // hidden.
            if (AppManager.Instance.bIsEnableMva == true)
            {
                bookDetail.objBtnWord.GetComponent<Button>().onClick.RemoveAllListeners();
                bookDetail.objBtnWord.GetComponent<Button>().onClick.AddListener(() =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

                    PopupManager.Instance.ShowPopup(this, ePopupType.MsgPopupTwoBtn, LocalizeData.GetString("popup_open_mva"),
                        (object _sender, ePopupTypeResult _result) =>
                        {
                            if (_result == ePopupTypeResult.ButtonTwoClick)
                            {
                                Extention.OpneMVA();
                            }
                        },
                        null, null);
                });
            }
            else
            {
                bookDetail.objBtnWord.SetActive(false);
            }

            bookDetail.objBtnDownload.GetComponent<Button>().onClick.RemoveAllListeners();
            // Explicit download. It writes the book's resource URL, version, isbn key and base
            // resource path into shared AppManager fields and then shows the download popup.
            // onComplete is attached to the DownloadScript on the popup's first child straight
            // after the popup is shown.
            bookDetail.objBtnDownload.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                
                // Storing the record here means the shared selection matches the book being
                // downloaded, even if another book had been selected earlier.
                AppManager.Instance.selectedBookItemDao = _data;
                AppManager.Instance.downloadUrlBookData = _data.resource.path;
                AppManager.Instance.versionBookData = _data.resource.version;
                AppManager.Instance.keyBookData = _data.isbn;
                AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                // False marks the first stage as the book resource rather than diagram data.
                AppManager.Instance.bIsDownloadDiagramResource = false;

                AppManager.Instance.ShowDownloadingPopup(true);
                // When the book stage finishes and the book also needs quiz or diagram data, a
                // second stage runs. The same shared fields get the diagram URL and version, the
                // path gains "diagram/", and the flag becomes true. ClickDownload then starts the
                // second stage, and onComplete is replaced so the finishing steps run only after
                // it.
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>
                {
                    if (bookDetail.IsNeedQuizDiagramData(_data))
                    {
                        // The spinner is turned off before the second stage starts.
                        AppManager.Instance.EnableSpinnerUI(false);
                        
                        AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                        AppManager.Instance.versionBookData = _data.diagram.resource.version;
                        AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                        AppManager.Instance.bIsDownloadDiagramResource = true;
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>
                        {
                            AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                            AppManager.Instance.ShowDownloadingPopup(false);
                            // Both endings are the same: a sound plays, the download popup closes
                            // and the buttons are refreshed. The detail popup stays open.
                            bookDetail.SetButton(_data, false);
                        };
                    }
                    else
                    {
                        AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                        AppManager.Instance.ShowDownloadingPopup(false);
                        bookDetail.SetButton(_data, false);
                    }
                };
            });

            bookDetail.objBtnContinue.GetComponent<Button>().onClick.RemoveAllListeners();
            // Continue button. It does nothing beyond a touch sound unless use is exactly 1. A
            // status of "1" goes to the ebook viewer, and any other status goes to the
            // quiz/diagram screen. In each route, missing book data is downloaded first, and
            // diagram data second where needed, before the popup closes and the screen changes.
            bookDetail.objBtnContinue.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (_data.use != 1)
                {
                    AppManager.Instance.PlayEffect("sound_lobby_sfx_touch", 0.5f);
                    return;
                }

                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

                // A status that is null or empty fails this test and falls to the quiz/diagram
                // branch.
                if (string.IsNullOrEmpty(_data.status) == false &&
                    _data.status.Equals("1") == true)
                {
                    // ebookviewer
                    AppManager.Instance.bIsPlayQuiz = false;
                    // Both play modes are cleared, so the viewer carries no quiz or diagram mode
                    // from an earlier selection.
                    AppManager.Instance.bIsPlayDiagram = false;
                    AppManager.Instance.selectedBookItemDao = _data;
                    AppManager.Instance.keyBookData = _data.isbn;
                    // The version is set here and again inside the download branch. For a book
                    // that needs no download, this assignment is the one that stays.
                    AppManager.Instance.versionBookData = _data.resource.version;

                    // Only book data is checked up front in this branch. When none is needed, the
                    // screen changes at once without checking diagram data.
                    if (bookDetail.IsNeedBookData(_data) == true)
                    {
                        AppManager.Instance.downloadUrlBookData = _data.resource.path;
                        AppManager.Instance.versionBookData = _data.resource.version;
                        AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                        AppManager.Instance.bIsDownloadDiagramResource = false;

                        AppManager.Instance.ShowDownloadingPopup(true);
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>()
                            .onComplete = () =>
                            {
                                // Diagram data is checked only after the book stage completes, and
                                // the screen changes only after the last stage has finished.
                                if (bookDetail.IsNeedQuizDiagramData(_data) == true)
                                {
                                    AppManager.Instance.EnableSpinnerUI(false);
                                    
                                    AppManager.Instance.downloadUrlBookData =
                                        _data.diagram.resource.path;
                                    AppManager.Instance.versionBookData = _data.diagram.resource.version;
                                    AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                                    AppManager.Instance.bIsDownloadDiagramResource = true;
                                    AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                        .GetComponent<DownloadScript>().ClickDownload();
                                    AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                        .GetComponent<DownloadScript>().onComplete = () =>
                                    {
                                        AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                                        AppManager.Instance.ShowDownloadingPopup(false);
                                        // The detail popup is closed before GoToScreen, and this
                                        // order is repeated in every path that leaves for another
                                        // screen.
                                        AppManager.Instance.ShowBookDetailPopup(false);
                                        AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                                    };
                                }
                                else
                                {
                                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                                    AppManager.Instance.ShowDownloadingPopup(false);
                                    AppManager.Instance.ShowBookDetailPopup(false);
                                    AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                                }
                            };
                    }
                    else
                    {
                        // No download is needed, so the popup closes and the viewer opens at once.
                        AppManager.Instance.ShowBookDetailPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                    }
                }
                else
                {
                    // biodiagram
                    if (string.IsNullOrEmpty(_data.status))
                    {
                        // A status that is null or empty defaults to quiz mode.
                        AppManager.Instance.bIsPlayQuiz = true;
                        AppManager.Instance.bIsPlayDiagram = false;
                    }
                    else
                    {
                        // "2" selects quiz mode and "3" selects diagram mode. Any other value, for
                        // example "4", leaves both flags false.
                        AppManager.Instance.bIsPlayQuiz = _data.status.Equals("2") == true;
                        AppManager.Instance.bIsPlayDiagram = _data.status.Equals("3") == true;
                    }

                    // Unlike the viewer branch, versionBookData is written here only when a
                    // download follows.
                    AppManager.Instance.selectedBookItemDao = _data;
                    AppManager.Instance.keyBookData = _data.isbn;

                    // The book stage, when needed, runs first and then chains the diagram stage
                    // inside its onComplete, as in the download button.
                    if (bookDetail.IsNeedBookData(_data) == true)
                    {
                        AppManager.Instance.downloadUrlBookData = _data.resource.path;
                        AppManager.Instance.versionBookData = _data.resource.version;
                        AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                        AppManager.Instance.bIsDownloadDiagramResource = false;

                        AppManager.Instance.ShowDownloadingPopup(true);
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>()
                            .onComplete = () =>
                            {
                                if (bookDetail.IsNeedQuizDiagramData(_data) == true)
                                {
                                    AppManager.Instance.EnableSpinnerUI(false);

                                    AppManager.Instance.downloadUrlBookData =
                                        _data.diagram.resource.path;
                                    AppManager.Instance.versionBookData = _data.diagram.resource.version;
                                    AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                                    AppManager.Instance.bIsDownloadDiagramResource = true;
                                    AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                        .GetComponent<DownloadScript>().ClickDownload();
                                    AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                        .GetComponent<DownloadScript>().onComplete = () =>
                                    {
                                        AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in",
                                            0.5f);
                                        AppManager.Instance.ShowDownloadingPopup(false);
                                        AppManager.Instance.ShowBookDetailPopup(false);
                                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                                    };
                                }
                                else
                                {
                                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                                    AppManager.Instance.ShowDownloadingPopup(false);
                                    AppManager.Instance.ShowBookDetailPopup(false);
                                    AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                                }
                            };
                    }
                    else if (bookDetail.IsNeedQuizDiagramData(_data) == true)
                    {
                        // The book files are present but diagram data is missing, so only the
                        // diagram stage runs. This path shows the popup and calls ClickDownload
                        // itself before it sets onComplete.
                        AppManager.Instance.EnableSpinnerUI(false);

                        AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                        AppManager.Instance.versionBookData = _data.diagram.resource.version;
                        AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                        AppManager.Instance.bIsDownloadDiagramResource = true;
                        AppManager.Instance.ShowDownloadingPopup(true);
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>()
                            .ClickDownload();
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>()
                            .onComplete = () =>
                            {
                                AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                                AppManager.Instance.ShowDownloadingPopup(false);
                                AppManager.Instance.ShowBookDetailPopup(false);
                                AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                            };
                    }
                    else
                    {
                        // Nothing needs downloading, so the popup closes and the quiz/diagram
                        // screen opens.
                        AppManager.Instance.ShowBookDetailPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                    }
                }
            });

            // Quiz button. It sets quiz mode, runs the same one- or two-stage download chain,
            // hides the download button, shows the read button, closes the popup and opens the
            // quiz/diagram screen.
            bookDetail.objBtnQuiz.GetComponent<Button>().onClick.RemoveAllListeners();
            bookDetail.objBtnQuiz.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                AppManager.Instance.bIsPlayQuiz = true;
                AppManager.Instance.bIsPlayDiagram = false;
                AppManager.Instance.selectedBookItemDao = _data;
                // The isbn is the key stored for the following download or screen. The resource
                // version is written only when a download is needed.
                AppManager.Instance.keyBookData = _data.isbn;

                if (bookDetail.IsNeedBookData(_data) == true)
                {
                    AppManager.Instance.downloadUrlBookData = _data.resource.path;
                    AppManager.Instance.versionBookData = _data.resource.version;
                    AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                    AppManager.Instance.bIsDownloadDiagramResource = false;

                    AppManager.Instance.ShowDownloadingPopup(true);
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>()
                        .onComplete = () =>
                        {
                            if (bookDetail.IsNeedQuizDiagramData(_data) == true)
                            {
                                AppManager.Instance.EnableSpinnerUI(false);
                                
                                AppManager.Instance.downloadUrlBookData =
                                    _data.diagram.resource.path;
                                AppManager.Instance.versionBookData = _data.diagram.resource.version;
                                AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                                AppManager.Instance.bIsDownloadDiagramResource = true;
                                AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                    .GetComponent<DownloadScript>().ClickDownload();
                                AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                    .GetComponent<DownloadScript>().onComplete = () =>
                                {
                                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in",
                                        0.5f);
                                    AppManager.Instance.ShowDownloadingPopup(false);
                                    // The download button is hidden and the read button shown
                                    // before the popup closes, so the panel is already in the
                                    // downloaded state when it is opened again.
                                    bookDetail.objBtnDownload.SetActive(false);
                                    bookDetail.objBtnRead.SetActive(true);
                                    AppManager.Instance.ShowBookDetailPopup(false);
                                    AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                                    // bIsFromResult is checked after GoToScreen. When it is set,
                                    // the screen history is reset and the flag cleared, so the
                                    // reset happens only once.
                                    if (AppManager.Instance.bIsFromResult == true)
                                    {
                                        AppManager.Instance.ResetHistoryScreen();
                                        AppManager.Instance.bIsFromResult = false;
                                    }
                                };
                            }
                            else
                            {
                                AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                                AppManager.Instance.ShowDownloadingPopup(false);
                                bookDetail.objBtnDownload.SetActive(false);
                                bookDetail.objBtnRead.SetActive(true);
                                AppManager.Instance.ShowBookDetailPopup(false);
                                AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                                if (AppManager.Instance.bIsFromResult == true)
                                {
                                    AppManager.Instance.ResetHistoryScreen();
                                    AppManager.Instance.bIsFromResult = false;
                                }
                            }
                        };
                }
                else
                {
                    // Book present but diagram data missing. The download popup is shown and
                    // onComplete handles the end of the diagram stage.
                    if (bookDetail.IsNeedQuizDiagramData(_data) == true)
                    {
                        AppManager.Instance.EnableSpinnerUI(false);
                        
                        AppManager.Instance.downloadUrlBookData =
                            _data.diagram.resource.path;
                        AppManager.Instance.versionBookData = _data.diagram.resource.version;
                        AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                        AppManager.Instance.bIsDownloadDiagramResource = true;
                        AppManager.Instance.ShowDownloadingPopup(true);
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                            .GetComponent<DownloadScript>().onComplete = () =>
                        {
                            AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                            AppManager.Instance.ShowDownloadingPopup(false);
                            bookDetail.objBtnDownload.SetActive(false);
                            bookDetail.objBtnRead.SetActive(true);
                            AppManager.Instance.ShowBookDetailPopup(false);
                            AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                            if (AppManager.Instance.bIsFromResult == true)
                            {
                                AppManager.Instance.ResetHistoryScreen();
                                AppManager.Instance.bIsFromResult = false;
                            }
                        };
                    }
                    else
                    {
                        // Nothing needs downloading, so the same finishing steps run straight
                        // away.
                        AppManager.Instance.ShowDownloadingPopup(false);
                        bookDetail.objBtnDownload.SetActive(false);
                        bookDetail.objBtnRead.SetActive(true);
                        AppManager.Instance.ShowBookDetailPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                        if (AppManager.Instance.bIsFromResult == true)
                        {
                            AppManager.Instance.ResetHistoryScreen();
                            AppManager.Instance.bIsFromResult = false;
                        }
                    }
                }
            });

            // Diagram button. It follows the quiz button's flow but sets bIsPlayDiagram instead of
            // bIsPlayQuiz.
            bookDetail.objBtnDiagram.GetComponent<Button>().onClick.RemoveAllListeners();
            bookDetail.objBtnDiagram.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                AppManager.Instance.bIsPlayQuiz = false;
                AppManager.Instance.bIsPlayDiagram = true;
                AppManager.Instance.selectedBookItemDao = _data;
                AppManager.Instance.keyBookData = _data.isbn;

                // The book stage runs first when IsNeedBookData is true, and the diagram check
                // follows inside its onComplete.
                if (bookDetail.IsNeedBookData(_data) == true)
                {
                    AppManager.Instance.downloadUrlBookData = _data.resource.path;
                    AppManager.Instance.versionBookData = _data.resource.version;
                    AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                    AppManager.Instance.bIsDownloadDiagramResource = false;

                    AppManager.Instance.ShowDownloadingPopup(true);
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>()
                        .onComplete = () =>
                        {
                            if (bookDetail.IsNeedQuizDiagramData(_data) == true)
                            {
                                AppManager.Instance.EnableSpinnerUI(false);
                                
                                AppManager.Instance.downloadUrlBookData =
                                    _data.diagram.resource.path;
                                AppManager.Instance.versionBookData = _data.diagram.resource.version;
                                AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                                AppManager.Instance.bIsDownloadDiagramResource = true;
                                AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                    .GetComponent<DownloadScript>().ClickDownload();
                                AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                    .GetComponent<DownloadScript>().onComplete = () =>
                                {
                                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in",
                                        0.5f);
                                    AppManager.Instance.ShowDownloadingPopup(false);
                                    bookDetail.objBtnDownload.SetActive(false);
                                    bookDetail.objBtnRead.SetActive(true);
                                    AppManager.Instance.ShowBookDetailPopup(false);
                                    AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                                    if (AppManager.Instance.bIsFromResult == true)
                                    {
                                        AppManager.Instance.ResetHistoryScreen();
                                        AppManager.Instance.bIsFromResult = false;
                                    }
                                };
                            }
                            else
                            {
                                AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                                AppManager.Instance.ShowDownloadingPopup(false);
                                bookDetail.objBtnDownload.SetActive(false);
                                bookDetail.objBtnRead.SetActive(true);
                                AppManager.Instance.ShowBookDetailPopup(false);
                                AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                                if (AppManager.Instance.bIsFromResult == true)
                                {
                                    AppManager.Instance.ResetHistoryScreen();
                                    AppManager.Instance.bIsFromResult = false;
                                }
                            }
                        };
                }
                else
                {
                    // Book present but diagram data missing. Only the diagram stage runs before
                    // the screen changes.
                    if (bookDetail.IsNeedQuizDiagramData(_data) == true)
                    {
                        AppManager.Instance.EnableSpinnerUI(false);
                        
                        AppManager.Instance.downloadUrlBookData =
                            _data.diagram.resource.path;
                        AppManager.Instance.versionBookData = _data.diagram.resource.version;
                        AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                        AppManager.Instance.bIsDownloadDiagramResource = true;
                        AppManager.Instance.ShowDownloadingPopup(true);
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                            .GetComponent<DownloadScript>().onComplete = () =>
                        {
                            AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                            AppManager.Instance.ShowDownloadingPopup(false);
                            bookDetail.objBtnDownload.SetActive(false);
                            bookDetail.objBtnRead.SetActive(true);
                            AppManager.Instance.ShowBookDetailPopup(false);
                            AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                            if (AppManager.Instance.bIsFromResult == true)
                            {
                                AppManager.Instance.ResetHistoryScreen();
                                AppManager.Instance.bIsFromResult = false;
                            }
                        };
                    }
                    else
                    {
                        // Nothing needs downloading, so the popup closes, the screen changes and
                        // the result history is reset if flagged.
                        AppManager.Instance.ShowBookDetailPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                        if (AppManager.Instance.bIsFromResult == true)
                        {
                            AppManager.Instance.ResetHistoryScreen();
                            AppManager.Instance.bIsFromResult = false;
                        }
                    }
                }
            });

            // Read button. It opens the ebook viewer, downloading first when needed. Unlike the
            // continue handler's viewer branch, it leaves bIsPlayQuiz and bIsPlayDiagram as they
            // were.
            bookDetail.objBtnRead.GetComponent<Button>().onClick.RemoveAllListeners();
            bookDetail.objBtnRead.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                AppManager.Instance.selectedBookItemDao = _data;
                AppManager.Instance.keyBookData = _data.isbn;
                AppManager.Instance.versionBookData = _data.resource.version;

                // The diagram stage is reached only through the book stage's onComplete. When no
                // book data is needed, diagram data is not checked.
                if (bookDetail.IsNeedBookData(_data) == true)
                {
                    AppManager.Instance.downloadUrlBookData = _data.resource.path;
                    AppManager.Instance.versionBookData = _data.resource.version;
                    AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                    AppManager.Instance.bIsDownloadDiagramResource = false;

                    AppManager.Instance.ShowDownloadingPopup(true);
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>()
                        .onComplete = () =>
                        {
                            if (bookDetail.IsNeedQuizDiagramData(_data) == true)
                            {
                                AppManager.Instance.EnableSpinnerUI(false);
                                
                                AppManager.Instance.downloadUrlBookData =
                                    _data.diagram.resource.path;
                                AppManager.Instance.versionBookData = _data.diagram.resource.version;
                                AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                                AppManager.Instance.bIsDownloadDiagramResource = true;
                                AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                    .GetComponent<DownloadScript>().ClickDownload();
                                AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                    .GetComponent<DownloadScript>().onComplete = () =>
                                {
                                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in",
                                        0.5f);
                                    AppManager.Instance.ShowDownloadingPopup(false);
                                    AppManager.Instance.ShowBookDetailPopup(false);
                                    AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                                    // After a viewer launch from a result screen, the history is
                                    // reset and the flag cleared, as in the quiz and diagram
                                    // handlers.
                                    if (AppManager.Instance.bIsFromResult == true)
                                    {
                                        AppManager.Instance.ResetHistoryScreen();
                                        AppManager.Instance.bIsFromResult = false;
                                    }
                                };
                            }
                            else
                            {
                                AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                                AppManager.Instance.ShowDownloadingPopup(false);
                                AppManager.Instance.ShowBookDetailPopup(false);
                                AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                                if (AppManager.Instance.bIsFromResult == true)
                                {
                                    AppManager.Instance.ResetHistoryScreen();
                                    AppManager.Instance.bIsFromResult = false;
                                }
                            }
                        };
                }
                else
                {
                    // Nothing needs downloading, so the popup closes and the viewer opens at once.
                    AppManager.Instance.ShowBookDetailPopup(false);
                    AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                    if (AppManager.Instance.bIsFromResult == true)
                    {
                        AppManager.Instance.ResetHistoryScreen();
                        AppManager.Instance.bIsFromResult = false;
                    }
                }
            });
            
            // Read-complete button. It runs the same flow as the read button.
            bookDetail.objBtnReadComplete.GetComponent<Button>().onClick.RemoveAllListeners();
            bookDetail.objBtnReadComplete.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                AppManager.Instance.selectedBookItemDao = _data;
                AppManager.Instance.keyBookData = _data.isbn;
                AppManager.Instance.versionBookData = _data.resource.version;

                if (bookDetail.IsNeedBookData(_data) == true)
                {
                    AppManager.Instance.downloadUrlBookData = _data.resource.path;
                    AppManager.Instance.versionBookData = _data.resource.version;
                    AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                    AppManager.Instance.bIsDownloadDiagramResource = false;

                    AppManager.Instance.ShowDownloadingPopup(true);
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>()
                        .onComplete = () =>
                        {
                            if (bookDetail.IsNeedQuizDiagramData(_data) == true)
                            {
                                AppManager.Instance.EnableSpinnerUI(false);
                                
                                AppManager.Instance.downloadUrlBookData =
                                    _data.diagram.resource.path;
                                AppManager.Instance.versionBookData = _data.diagram.resource.version;
                                AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                                AppManager.Instance.bIsDownloadDiagramResource = true;
                                AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                    .GetComponent<DownloadScript>().ClickDownload();
                                AppManager.Instance.objPopupDownloading.transform.GetChild(0)
                                    .GetComponent<DownloadScript>().onComplete = () =>
                                {
                                    AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in",
                                        0.5f);
                                    AppManager.Instance.ShowDownloadingPopup(false);
                                    AppManager.Instance.ShowBookDetailPopup(false);
                                    AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                                    if (AppManager.Instance.bIsFromResult == true)
                                    {
                                        AppManager.Instance.ResetHistoryScreen();
                                        AppManager.Instance.bIsFromResult = false;
                                    }
                                };
                            }
                            else
                            {
                                AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f);
                                AppManager.Instance.ShowDownloadingPopup(false);
                                AppManager.Instance.ShowBookDetailPopup(false);
                                AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                                if (AppManager.Instance.bIsFromResult == true)
                                {
                                    AppManager.Instance.ResetHistoryScreen();
                                    AppManager.Instance.bIsFromResult = false;
                                }
                            }
                        };
                }
                else
                {
                    AppManager.Instance.ShowBookDetailPopup(false);
                    AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                    if (AppManager.Instance.bIsFromResult == true)
                    {
                        AppManager.Instance.ResetHistoryScreen();
                        AppManager.Instance.bIsFromResult = false;
                    }
                }
            });
        }

        /// <summary>
        /// Prepares the series list for the scroll controller. It removes the shown book, sizes the
        /// navigation bar in pages of four, wires the page buttons and scroll tracking, updates the
        /// counters, clears active items and hands the list over. The removal changes the list
        /// object that was passed in.
        /// </summary>
        private void LoadSeriesListLoopScrollRect(List<Http.BookItemDao> bookList)
        {
            // Counted before the shown book is removed, so "Total" includes it. A series of 10
            // shows Total 10 while 9 items are listed.
            var temp = bookList.Count;
            var _notCompleteCnt = 0;

            // Removes at most one entry whose idx equals curBookIdx. The break ends the foreach
            // straight after Remove, before the enumerator advances over the changed list.
            foreach (var book in bookList)
            {
                if (book.idx == curBookIdx)
                {
                    bookList.Remove(book);
                    break;
                }
            }
            
            // Each item takes 228 plus a 28 gap, so 256 units along the scroll axis.
            float itemGap = 28;
            float itemWidth = 228 + itemGap;
            var _bookListTotalCnt = bookList.Count;
            int _cntBookSet = 4;
            // Pages hold four books each, rounded up. With 9 books, 9 / 4 = 2 with remainder 1, so
            // there are 3 pages.
            int _totalSetItem = _bookListTotalCnt / _cntBookSet;
            if (_bookListTotalCnt % _cntBookSet != 0)
            {
                _totalSetItem = _totalSetItem + 1;
            }

            float wholeContentHeight = _bookListTotalCnt * itemWidth;//컨텐트 영역 전체 높이
            float containerHeight = frameSeries.scrollRectCtrl.scrollRect.GetComponent<RectTransform>().rect.width; //스크롤 영역 높이
            // With 9 books the content length is 9 × 256 = 2304. With a 1000-wide viewport,
            // endWidth is 1304, which is the distance that normalized position 1 represents.
            float endWidth = wholeContentHeight - containerHeight; //스크롤 할 수있는 최대 영역 높이
            // The focused index is fixed at 0, so the computed position is only logged, and the
            // list always starts at normalized position 0.
            float focusedItemIndexPosition = 0 * itemWidth;  //탐색 할 아이템 인덱스 영역
            float focusedItemPosition = focusedItemIndexPosition / endWidth; //탐색위치

            Debug.Log($"_bookListTotalCnt {_bookListTotalCnt} focusedItemIndex {focusedItemIndexPosition} wholeContentHeight {wholeContentHeight}");
            Debug.Log($"focusedItemPosition {focusedItemPosition}");
            frameSeries.scrollRectCtrl.scrollRect.horizontalNormalizedPosition = 0f;

            if (frameSeries.naviBar != null)
            {
                // _unit is one page's share of the scrollbar. With 3 pages it is 1 / (3 − 1) =
                // 0.5, so the pages start at 0, 0.5 and 1.0.
                float _unit = 1.0f / (_totalSetItem - 1);
                frameSeries.naviBar.SetData(_totalSetItem, 0);
                for (var i = 0; i < frameSeries.naviBar.point.Count; ++i)
                {
                    int _idx = i;
                    frameSeries.naviBar.point[_idx].GetComponent<Button>().onClick.RemoveAllListeners();
                    // Page button i scrolls to the start of its page at i × 4 × 256 / endWidth,
                    // clamped to [0, 1]. With endWidth 1304, page 1 gives 1024 / 1304 ≈ 0.785, and
                    // page 2 gives 2048 / 1304 ≈ 1.57, which is clamped to 1.
                    frameSeries.naviBar.point[_idx].GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                        frameSeries.naviBar.SetIndex(_idx);
                        var _item_size = _idx * _cntBookSet * itemWidth ;// 해당 이동 인텍스의 높이값
                        var _new_pos = _item_size / endWidth;
                        frameSeries.scrollRectCtrl.scrollRect.horizontalNormalizedPosition = _new_pos < 0f ? 0f :  _new_pos > 1f ? 1f : _new_pos;
                    });

                    // Registered again on every pass of the point loop. RemoveAllListeners leaves
                    // only the handler from the last pass, and every pass adds the same handler.
                    frameSeries.scrollRectCtrl.scrollRect.onValueChanged.RemoveAllListeners();
                    frameSeries.scrollRectCtrl.scrollRect.onValueChanged.AddListener((pos) =>
                    {
                        // Reads the horizontal scrollbar's value rather than the event argument
                        // and marks page j where j × _unit ≤ value < (j + 1) × _unit. With _unit
                        // 0.5, a value of 0.6 selects page 1 and a value of 1.0 selects page 2.
                        var _posX = frameSeries.scrollRectCtrl.scrollRect.horizontalScrollbar.value;
                        Debug.Log($"_posX {_posX} ");
                        for (var j = 0; j < _totalSetItem; ++j)
                        {
                            float _curPos = _unit * j;
                            float _nextPos = _unit * (j + 1);
                            Debug.Log($"_curPos {_curPos} i {j} _nextPos {_nextPos}");
                            if (_curPos <= _posX && _posX < _nextPos)
                            {
                                Debug.Log($"naviBar {_curPos} SetIndex {j} ");
                                frameSeries.naviBar.SetIndex(j);
                                break;
                            }
                        }
                    });
                }
            }

            // Counts the books with complete equal to 0 among the listed books, which excludes the
            // shown one.
            for (var i = 0; i < bookList.Count; ++i)
            {
                var _daoData = bookList[i];

                if (_daoData.complete == 0)
                {
                    _notCompleteCnt++;
                }
            }

            frameSeries.textTotalCnt.text = "Total " + temp;
            // The not-complete count is wrapped in a grey rich-text color tag.
            frameSeries.textCompleteCnt.text = "Before <color=grey>" + _notCompleteCnt + "</color>";
            
            //clear object
            var bookItemArr = frameSeries.scrollRectCtrl.itemContainer.GetComponentsInChildren<Main.BookItem>();
            // Runs ClearPoolItem on every active BookItem under the container before new data
            // arrives. GetComponentsInChildren without includeInactive skips inactive ones.
            foreach (var item in bookItemArr)
            {
                item.ClearPoolItem();
            }

            // onChangeItem is assigned in the callback handed to SetData. Choosing an item hides
            // the popup, shows the spinner and requests that book's detail. The old cover and
            // every item in both lists are then disabled, and the response rebuilds them.
            frameSeries.scrollRectCtrl.SetData(bookList, () =>
            {
                frameSeries.scrollRectCtrl.onChangeItem = (daoBookData) =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                    tfPopup.GetComponent<CanvasGroup>().alpha = 0f;
                    AppManager.Instance.EnableSpinnerUI(true);
                    var bookIdx = daoBookData.idx;
                    RequestBookDetail(bookIdx.ToString());
                
                    bookDetail.imageLoader.DestroyCoverImg();
                    foreach (var item in frameSeries.books)
                    {
                        if (item != null)
                        {
                            item.DisableItem();
                        }
                    }

                    foreach (var item in frameTopic.books)
                    {
                        if (item != null)
                        {
                            item.DisableItem();
                        }
                    }
                };
            });
        }
        
        /// <summary>
        /// Does the same steps as the series loader on frameTopic but leaves the count texts
        /// unchanged.
        /// </summary>
        private void LoadTopicListLoopScrollRect(List<Http.BookItemDao> bookList)
        {
            var temp = bookList.Count;
            
            // Removes the shown book from the topic list in place, so a book that belongs to both
            // the series and the topic is hidden in both.
            foreach (var book in bookList)
            {
                if (book.idx == curBookIdx)
                {
                    bookList.Remove(book);
                    break;
                }
            }

            float itemGap = 28;
            float itemWidth = 228 + itemGap;
            var _bookListTotalCnt = bookList.Count;
            int _cntBookSet = 4;
            // Pages of four, rounded up, as in the series loader: 5 books give 2 pages.
            int _totalSetItem = _bookListTotalCnt / _cntBookSet;
            if (_bookListTotalCnt % _cntBookSet != 0)
            {
                _totalSetItem = _totalSetItem + 1;
            }

            float wholeContentHeight = _bookListTotalCnt * itemWidth;//컨텐트 영역 전체 높이
            float containerHeight = frameTopic.scrollRectCtrl.scrollRect.GetComponent<RectTransform>().rect.width; //스크롤 영역 높이
            // endWidth is the content length minus the viewport width. Page button targets are
            // divided by it and then clamped to [0, 1].
            float endWidth = wholeContentHeight - containerHeight; //스크롤 할 수있는 최대 영역 높이
            float focusedItemIndexPosition = 0 * itemWidth;  //탐색 할 아이템 인덱스 영역
            float focusedItemPosition = focusedItemIndexPosition / endWidth; //탐색위치

            Debug.Log($"_bookListTotalCnt {_bookListTotalCnt} focusedItemIndex {focusedItemIndexPosition} wholeContentHeight {wholeContentHeight}");
            Debug.Log($"focusedItemPosition {focusedItemPosition}");
            frameTopic.scrollRectCtrl.scrollRect.horizontalNormalizedPosition = 0f;

            if (frameTopic.naviBar != null)
            {
                // With 2 pages, _unit is 1.0, so page 0 covers scrollbar values from 0 up to 1 and
                // page 1 begins at 1.0.
                float _unit = 1.0f / (_totalSetItem - 1);
                frameTopic.naviBar.SetData(_totalSetItem, 0);
                for (var i = 0; i < frameTopic.naviBar.point.Count; ++i)
                {
                    int _idx = i;
                    frameTopic.naviBar.point[_idx].GetComponent<Button>().onClick.RemoveAllListeners();
                    // Page button i scrolls to i × 4 × 256 / endWidth, clamped to [0, 1], and
                    // marks that point in the navigation bar.
                    frameTopic.naviBar.point[_idx].GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                        frameTopic.naviBar.SetIndex(_idx);
                        var _item_size = _idx * _cntBookSet * itemWidth ;// 해당 이동 인텍스의 높이값
                        var _new_pos = _item_size / endWidth;
                        frameTopic.scrollRectCtrl.scrollRect.horizontalNormalizedPosition = _new_pos < 0f ? 0f :  _new_pos > 1f ? 1f : _new_pos;
                    });

                    frameTopic.scrollRectCtrl.scrollRect.onValueChanged.RemoveAllListeners();
                    frameTopic.scrollRectCtrl.scrollRect.onValueChanged.AddListener((pos) =>
                    {
                        // Maps the scrollbar value to the page whose [j × _unit, (j + 1) × _unit)
                        // range contains it.
                        var _posX = frameTopic.scrollRectCtrl.scrollRect.horizontalScrollbar.value;
                        Debug.Log($"_posX {_posX} ");
                        for (var j = 0; j < _totalSetItem; ++j)
                        {
                            float _curPos = _unit * j;
                            float _nextPos = _unit * (j + 1);
                            Debug.Log($"_curPos {_curPos} i {j} _nextPos {_nextPos}");
                            if (_curPos <= _posX && _posX < _nextPos)
                            {
                                Debug.Log($"naviBar {_curPos} SetIndex {j} ");
                                frameTopic.naviBar.SetIndex(j);
                                break;
                            }
                        }
                    });
                }
            }

            //clear object
            var bookItemArr = frameTopic.scrollRectCtrl.itemContainer.GetComponentsInChildren<Main.BookItem>();
            foreach (var item in bookItemArr)
            {
                // Clears each active topic item before the scroll controller receives the new
                // list.
                item.ClearPoolItem();
            }

            // Choosing a topic item reloads the popup for that book, as choosing a series item
            // does, and disables the items in both lists.
            frameTopic.scrollRectCtrl.SetData(bookList, () =>
            {
                frameTopic.scrollRectCtrl.onChangeItem = (daoBookData) =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                    tfPopup.GetComponent<CanvasGroup>().alpha = 0f;
                    AppManager.Instance.EnableSpinnerUI(true);
                    var bookIdx = daoBookData.idx;
                    RequestBookDetail(bookIdx.ToString());
                
                    bookDetail.imageLoader.DestroyCoverImg();
                    foreach (var item in frameSeries.books)
                    {
                        if (item != null)
                        {
                            item.DisableItem();
                        }
                    }

                    foreach (var item in frameTopic.books)
                    {
                        if (item != null)
                        {
                            item.DisableItem();
                        }
                    }
                };
            });
        }
        
        /// <summary>
        /// Coroutine that fills frameSeries.tfContent directly with BookItem children instead of
        /// using the scroll controller. It removes the shown book, hides every existing child, then
        /// reuses or instantiates one child per book. It pads with disabled children up to a
        /// multiple of four so the last page is full, and child i shows book i.
        /// </summary>
        private IEnumerator CoSeriesList(List<Http.BookItemDao> bookList)
        {
            // Counted before the shown book is removed, and later shown as the series total.
            var _seriseTotalCnt = bookList.Count;
            var _totalCnt = 0;
            var _notCompleteCnt = 0;
            var _idxBook = 0;
            
            foreach (var book in bookList)
            {
                if (book.idx == curBookIdx)
                {
                    bookList.Remove(book);
                    break;
                }
            }

            var _bookListTotalCnt = bookList.Count;
            int _cntBookSet = 4;
            int _totalSetItem = _bookListTotalCnt / _cntBookSet;
            if (_bookListTotalCnt % _cntBookSet != 0)
            {
                _totalSetItem = _totalSetItem + 1;
            }
            
            // Number of slots including fillers. For 9 books this gives 3 pages and 12 slots, so 3
            // items stay disabled.
            int setItemTotalCnt = _totalSetItem * _cntBookSet;
            //디폴트 : inspecter 인덱스 0
            frameSeries.scrollRect.horizontalScrollbar.numberOfSteps = 0;
            // numberOfSteps 0 lets the scrollbar move freely, and the list starts at its
            // beginning.
            frameSeries.scrollRect.horizontalNormalizedPosition = 0f;

            if (frameSeries.naviBar != null)
            {
                // In this version a page button maps directly to normalized position i × _unit, so
                // with 3 pages the buttons go to 0, 0.5 and 1.0.
                float _unit = 1.0f / (_totalSetItem - 1);
                frameSeries.naviBar.SetData(_totalSetItem, 0);
                for (var i = 0; i < frameSeries.naviBar.point.Count; ++i)
                {
                    int _idx = i;
                    frameSeries.naviBar.point[_idx].GetComponent<Button>().onClick.RemoveAllListeners();
                    frameSeries.naviBar.point[_idx].GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                        if (_idx == 0)
                        {
                            var _curPos = _idx * _unit;
                            frameSeries.scrollRect.horizontalNormalizedPosition = _curPos;
                            Debug.Log($"_curPos {_curPos} _idx {_idx} _unit {_unit}");
                        }
                        else
                        {
                            var _curPos = _idx * _unit;
                            frameSeries.scrollRect.horizontalNormalizedPosition = _curPos;
                            Debug.Log($"_curPos {_curPos} _idx {_idx} _unit {_unit}");
                        }
                    });
                }

                // Registered once, outside the button loop. It reads the x part of the scroll
                // event's position and marks the page whose range contains it.
                frameSeries.scrollRect.onValueChanged.RemoveAllListeners();
                frameSeries.scrollRect.onValueChanged.AddListener((pos) =>
                {
                    var _posX = pos.x;
                    Debug.Log($"_posX {_posX} ");
                    for (var i = 0; i < _totalSetItem; ++i)
                    {
                        float _curPos = _unit * i;
                        float _nextPos = _unit * (i + 1);
                        Debug.Log($"_curPos {_curPos} i {i} _nextPos {_nextPos}");
                        if (_curPos <= _posX && _posX < _nextPos)
                        {
                            Debug.Log($"naviBar {_curPos} SetIndex {i} ");
                            frameSeries.naviBar.SetIndex(i);
                            break;
                        }
                    }
                });

                // Every existing child is hidden first, so children beyond the new count stay
                // hidden unless the padding loop turns them back on.
                for (var i = 0; i < frameSeries.tfContent.childCount; ++i)
                {
                    frameSeries.tfContent.GetChild(i).gameObject.SetActive(false);
                }
                
                for (var i = 0; i < _bookListTotalCnt; ++i)
                {
                    // A child is instantiated only when fewer than i + 1 exist, so the new one
                    // lands at index i. Its local position is set to zero and its scale to one
                    // after parenting.
                    if (frameSeries.tfContent.childCount <= i)
                    {
                        Debug.Log($"_item  childCount {frameSeries.tfContent.childCount} curIdx {i}");
                        
                        var _tempObj = Instantiate(frameSeries.prefabBookItem, frameSeries.tfContent, false);
                        
                        _tempObj.transform.localPosition = Vector3.zero;
                        _tempObj.transform.localScale = Vector3.one;
                        _tempObj.SetActive(true);
                        while (!_tempObj.activeSelf)
                        {
                            yield return null;
                        }
                    }
                    Debug.Log($"_item  childCount {frameSeries.tfContent.childCount} curIdx {i}");
                    
                    // Child i is taken by index, so the content's child order must follow the book
                    // order.
                    Main.BookItem _item = frameSeries.tfContent.GetChild(i).GetComponent<Main.BookItem>();
                    _item.gameObject.SetActive(true);
                    _item.transform.localScale = Vector3.one;
                    while (!_item.gameObject.activeSelf)
                    {
                        yield return null;
                    }
                    
                    Debug.Log($"_item  _idxBook {_idxBook} size {_item.GetComponent<RectTransform>().rect.size}");

                    if (_idxBook < _bookListTotalCnt)
                    {
                        var _daoData = bookList[_idxBook];
                        // The item stores the object returned by CopySimpleBookItemDao on a new
                        // BookItemDao, and its click handler reads the idx from there.
                        _item.daoBookData = new Http.BookItemDao().CopySimpleBookItemDao(_daoData);
                        
                        _item.imageLoader.gameObject.SetActive(true);
                        _item.textBookName.transform.parent.gameObject.SetActive(true);
                        _item.imageLoader.GetCoverImg(_item.daoBookData.cover);
                        _item.textBookName.text = _item.daoBookData.title;
                    
                        // The lock shows when use is 0. The complete mark is set only when use is
                        // 1, so a reused child with any other use value keeps its earlier complete
                        // state.
                        _item.objLock.SetActive(_item.daoBookData.use == 0);
                        if (_item.daoBookData.use == 1)
                        {
                            _item.objComplete.SetActive(_item.daoBookData.complete > 0);
                        }
                        
                        if (_item.daoBookData.complete == 0)
                        {
                            _notCompleteCnt++;
                        }
                    
                        _item.GetComponent<Button>().onClick.RemoveAllListeners();
                        // Clicking an item reloads the popup for that book. Only the series items
                        // are disabled here.
                        _item.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                            tfPopup.GetComponent<CanvasGroup>().alpha = 0f;
                            AppManager.Instance.EnableSpinnerUI(true);
                            var bookIdx = _item.daoBookData.idx;
                            RequestBookDetail(bookIdx.ToString());

                            bookDetail.imageLoader.DestroyCoverImg();
                            foreach (var item in frameSeries.books)
                            {
                                if (item != null)
                                {
                                    item.DisableItem();
                                }
                            }
                        });

                        // Counts the items that were filled with a book.
                        _totalCnt++;
                    }
                    else
                    {
                        _item.DisableItem();
                        _item.GetComponent<Button>().onClick.RemoveAllListeners();
                    }

                    _idxBook++;
                }
                
                Debug.Log($"_item  _idxBook {_idxBook} ");

                Debug.Log($"_item  setItemTotalCnt {setItemTotalCnt} ");
                // Padding slots from the book count up to the next multiple of four are created as
                // needed, shown and then emptied with DisableItem, and their click handlers are
                // removed.
                for (var i = _bookListTotalCnt; i < setItemTotalCnt; ++i)
                {
                    if (frameSeries.tfContent.childCount <= i)
                    {
                        var _tempObj = Instantiate(frameSeries.prefabBookItem, frameSeries.tfContent, false);
                        
                        _tempObj.transform.localPosition = Vector3.zero;
                        _tempObj.transform.localScale = Vector3.one;
                        _tempObj.SetActive(true);
                        while (!_tempObj.activeSelf)
                        {
                            yield return null;
                        }
                    }
                    
                    Main.BookItem _item = frameSeries.tfContent.GetChild(i).GetComponent<Main.BookItem>();
                    _item.gameObject.SetActive(true);
                    _item.transform.localScale = Vector3.one;
                    while (!_item.gameObject.activeSelf)
                    {
                        yield return null;
                    }

                    _item.DisableItem();
                    _item.GetComponent<Button>().onClick.RemoveAllListeners();
                }

                // The total shows the series count including the shown book. The second counter
                // shows how many listed books have complete equal to 0.
                frameSeries.textTotalCnt.text = "Total " + _seriseTotalCnt;
                frameSeries.textCompleteCnt.text = "Before <color=grey>" + _notCompleteCnt + "</color>";
            }
        }
        
        /// <summary>
        /// Yields one frame and ends without filling anything.
        /// </summary>
        private IEnumerator CoTopicList()
        {
            yield return null;
        }

        /// <summary>
        /// Posts a detail request for a book given as text. Text that parses as an int goes through
        /// the int constructor, and anything else goes through the string constructor. A 13-digit
        /// isbn, for example, exceeds 2147483647, so TryParse fails and the string is sent.
        /// </summary>
        public void RequestBookDetail(string _bookData)
        {
            Debug.Log("RequestBookDetail _bookIdx " + _bookData);

            AppManager.Instance.EnableSpinnerUI(true);
            
            Http.RequestDao reqDao = new Http.RequestDao();
            // Uses the access key from the stored login response, so a login must have completed
            // before any detail request.
            reqDao.accessKey = Singleton<Http.RequestManager>.Instance.responseLoginDao.account.accessKey;

            if (int.TryParse(_bookData, out var bIdx) == true)
            {
                reqDao.book = new Http.RequestBookDao(bIdx);
            }
            else
            {
                reqDao.book = new Http.RequestBookDao(_bookData);
            }

            Singleton<Http.RequestManager>.Instance.doPost(Constants.urlBookDetail, reqDao,
                (BestHTTP.HTTPResponse res, Http.ResponseDao responseDao) => 
                {
                    // The spinner is turned off as soon as any parsed response arrives, before the
                    // result is checked.
                    AppManager.Instance.EnableSpinnerUI(false);
                    
                    // The whole response is kept on RequestManager as its latest responseDao.
                    Singleton<Http.RequestManager>.Instance.responseDao = responseDao;
                    Http.ResultDao resultDao = responseDao.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
                    Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);

                    // A failed result code or a transport error both call EventBackButton.
                    if (Http.ResultDao.IsSucess(resultDao))
                    {
                        tfPopup.GetComponent<CanvasGroup>().alpha = 1f;
                        
                        // SetBookData must run before the two loaders because it sets curBookIdx,
                        // which they use to remove the shown book from their lists.
                        SetBookData(responseDao.book);

                        // The series and topic names come from the response's own series and topic
                        // objects, not from the book record.
                        frameSeries.textName.text = responseDao.series.name;
                        frameTopic.textName.text = responseDao.topic.name;

                        LoadSeriesListLoopScrollRect(responseDao.series.bookList);
                        LoadTopicListLoopScrollRect(responseDao.topic.bookList);
                    }
                    else
                    {
                        AppManager.Instance.EventBackButton();
                    }
                }, (BestHTTP.HTTPRequest req, HTTPResponse res) =>
                {
                    AppManager.Instance.EventBackButton();
                });
        }

        /// <summary>
        /// Like state of the shown book: 1 when liked and 0 when not. SetBookData sets it from the
        /// record, and RequestBookLike's success callback sets it from the server.
        /// </summary>
        public int likeFlag = 0;
        
        
        /// <summary>
        /// Posts a like or unlike for a book id. On success, the panel, the shared selected record
        /// and a toast are all updated from the server's returned values rather than the value that
        /// was sent.
        /// </summary>
        public void RequestBookLike(int _bookIdx, int _likeFlag)
        {
            Debug.Log($"RequestBookLike _likeFlag {_likeFlag}");
            
            Http.RequestDao reqDao = new Http.RequestDao();
            reqDao.accessKey = Singleton<Http.RequestManager>.Instance.responseLoginDao.account.accessKey;

            reqDao.book = new Http.RequestBookDao(_bookIdx);
            // The like value is set on the request's book object after construction, so the id
            // comes from the constructor and the flag from this assignment.
            reqDao.book.like = _likeFlag;

            Singleton<Http.RequestManager>.Instance.doPost(Constants.urlBookLike, reqDao,
                (BestHTTP.HTTPResponse res, Http.ResponseDao responseDao) => 
                {
                    // Re-enabled as soon as a parsed response arrives, before the result is
                    // checked, so a rejected toggle can be tried again.
                    bookDetail.objLayoutLikeRead.GetComponent<Button>().interactable = true;
                    Http.ResultDao resultDao = responseDao.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
                    Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);

                    if (Http.ResultDao.IsSucess(resultDao))
                    {
                        // The returned like and likeCount replace the local values, and the shared
                        // selectedBookItemDao is updated to match the panel.
                        likeFlag = responseDao.book.like;
                        bookDetail.textLikeCnt.text = responseDao.book.likeCount.ToString();
                        bookDetail.objLike.SetActive(likeFlag == 1);
                        AppManager.Instance.selectedBookItemDao.like = responseDao.book.like;
                        AppManager.Instance.selectedBookItemDao.likeCount = responseDao.book.likeCount;
                        // The toast text depends on the returned like value: 1 means added and
                        // anything else means removed.
                        AppManager.Instance.ShowToast(responseDao.book.like == 1 ? "Added to My Favorite" : "Removed from My Favorite");
                    }
                }, (BestHTTP.HTTPRequest req, HTTPResponse res) =>
                {
                    // A transport error only turns the spinner off. likeFlag, the counts and the
                    // like button are left as they were.
                    AppManager.Instance.EnableSpinnerUI(false);
                });
        }
    }
}
