/*
 * Fills one book's detail panel from a BookItemDao and wires every button on it to AppManager, the
 * shared singleton that handles sound, toasts, popups, downloads and screen changes. SetData is
 * the only entry point. It writes texts and visibility, then for each button removes old listeners
 * and adds a closure over the passed _data, so calling it again for another book replaces the
 * handlers instead of stacking them. The start-type buttons share one pattern: set the quiz and
 * diagram flags, store the book in AppManager, and, if book files are needed, show the download
 * popup. That popup's onComplete may start a second download for diagram files before it changes
 * screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Lorleria.Http;

namespace Lorleria.Main{
/// <summary>
/// Apart from these inspector references the component keeps no state. Each book's data lives in
/// the listener closures that SetData builds.
/// </summary>
public class FrameBook : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI textTitle;
    /// <summary>
    /// Guide view, shown only when SetData is given a sample book.
    /// </summary>
    public GameObject objGuideView;
    /// <summary>
    /// Holds the widgets and helper calls that SetData drives: the cover loader, SetButton,
    /// IsNeedBookData, IsNeedQuizDiagramData and RequestBookLike.
    /// </summary>
    public BookItemDetail itemDetail;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Passing _bIsSample true shows the guide view and sample mark, and SetButton gets false.
    /// Every listener keeps _data by reference, so the like handler's change to _data.like is seen
    /// by later clicks, and each handler reads the field values current at click time.
    /// </summary>
    public void SetData(BookItemDao _data, bool _bIsSample = false)
    {
        objGuideView.SetActive(_bIsSample);
        itemDetail.objSampleMark.SetActive(_bIsSample);

        
        itemDetail.imageLoader.GetCoverImg(_data.cover
            , 1f
            ,null);
        
        Debug.Log(" cover " + _data.cover);
        
        // Counts are written straight from the DAO. After a like toggle, the like count is
        // overwritten by the server reply.
        itemDetail.textReadCnt.text = _data.readCount.ToString();
        itemDetail.textLikeCnt.text = _data.likeCount.ToString();

        // The like marker shows only when like is exactly 1; 0 or any other value hides it.
        itemDetail.objLike.SetActive( _data.like == 1);
        //이벤트 리스너 초기화를 위해 RemoveAllListeners()
        itemDetail.objLayoutLikeRead.GetComponent<Button>().onClick.RemoveAllListeners();
        //버튼 활성화
        itemDetail.objLayoutLikeRead.GetComponent<Button>().interactable = true;
        // Like toggle. If complete == 0, it plays the error sound, shows a toast and sends no
        // request. Otherwise the requested state flips: like 0 requests 1, and like 1 or any other
        // value requests 0.
        itemDetail.objLayoutLikeRead.GetComponent<Button>().onClick.AddListener(()=>{
            if(_data.complete == 0){ //책을 완료하지 않은 경우
                AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_common_sfx_error, 0.50f);
                AppManager.Instance.ShowToast("You can press this button after finishing the book.");
                return;
            }
            AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_common_button_default_in, 0.50f);
            int iLikeState = _data.like == 0?1:0;
            // The reply decides the result: _data.like and the count text come from res.book, not
            // from iLikeState, and the button is made interactable again here.
            itemDetail.RequestBookLike(_data.idx ,iLikeState, (ResponseDao res)=>{
                 _data.like = res.book.like;
                itemDetail.textLikeCnt.text = res.book.likeCount.ToString();
                itemDetail.objLike.SetActive( _data.like == 1);
                itemDetail.objLayoutLikeRead.GetComponent<Button>().interactable = true;
            });
        });

        // Leading and trailing spaces are trimmed from the title; the author is shown as given.
        itemDetail.textBookName.text = _data.title.Trim();
        itemDetail.textAuth.text = _data.author;
        // The outer container shows when either atos or the series code is non-empty, and the
        // inner atos row shows only when atos is. Example: atos empty and series.code "S1" keeps
        // the container visible but hides the atos row. _data.series is dereferenced here without
        // a check, so it must not be null.
        itemDetail.textAtos.transform.parent.parent.gameObject.SetActive(!string.IsNullOrEmpty(_data.atos) || !string.IsNullOrEmpty(_data.series.code));
        itemDetail.textAtos.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(_data.atos));
        itemDetail.textAtos.text = _data.atos;
        // The progress bar shows for any readRate other than exactly 0, negative values included.
        if (_data.readRate == 0)
        {
            itemDetail.objProgressbar.SetActive(false);
        }
        else
        {
            itemDetail.objProgressbar.SetActive(true);
        }

        itemDetail.SetButton(_data, !_bIsSample);   //sample에서 열려고 했던 책이라면 button[start or like]을 보여줌

        itemDetail.objBtnLearnMore.GetComponent<Button>().onClick.RemoveAllListeners();
        // Opens whatever learnMoreUrl holds at click time through Application.OpenURL; the string
        // is not checked.
        itemDetail.objBtnLearnMore.GetComponent<Button>().onClick.AddListener(() =>
        {
            AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_common_button_default_in, 0.50f);
            Application.OpenURL(_data.learnMoreUrl);    //url open   
        });
        // The word button's listener is rebuilt only while bIsEnableMva is true. In neither case
        // does this method call SetActive(true) on the button.
        if(AppManager.Instance.bIsEnableMva == true){
            itemDetail.objBtnWord.GetComponent<Button>().onClick.RemoveAllListeners();
            itemDetail.objBtnWord.GetComponent<Button>().onClick.AddListener(() => {
               AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_common_button_default_in, 0.50f);
               // Two-button confirm: only ButtonTwoClick opens MVA. ButtonOneClick and any other
               // result do nothing here.
               PopupManager.Instance.ShowPopup(this, ePopupType.MsgPopupTwoBtn, LocalizeData.GetString("popup_open_mva"), 
               (object sender,ePopupTypeResult result) =>{
                   if(result == ePopupTypeResult.ButtonOneClick){
                   }else if (result == ePopupTypeResult.ButtonTwoClick){//Yes
                       Extention.OpneMVA();
                   }
               });
            });
        }
        else{
            itemDetail.objBtnWord.SetActive(false); //mva가 활성화 되지 않으면 숨기기
        }
        // Download-only button: it fetches the book files, then refreshes the buttons without
        // changing screen.
        itemDetail.objBtnDownload.GetComponent<Button>().onClick.RemoveAllListeners();
        itemDetail.objBtnDownload.GetComponent<Button>().onClick.AddListener(() =>
        {
            AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_common_button_default_in, 0.50f);
            // The download target is passed through AppManager fields rather than arguments, and
            // all of them are set before the popup is shown. For this first stage,
            // bIsDownloadDiagramResource is false and the path is the plain ResourcePath, so the
            // book itself is fetched.
            AppManager.Instance.selectedBookItemDao = _data;
            AppManager.Instance.downloadUrlBookData = _data.resource.path;
            AppManager.Instance.versionBookData = _data.resource.version;
            AppManager.Instance.keyBookData = _data.isbn;
            AppManager.Instance.currentResourcePath = Constants.ResourcePath;
            AppManager.Instance.bIsDownloadDiagramResource = false;
            AppManager.Instance.ShowDownloadingPopup(true);
            // DownloadScript sits on child 0 of the downloading popup. onComplete is assigned, not
            // added to, so only the handler from the latest stage runs.
            AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                // Second stage: if quiz or diagram files are still needed, the same popup is
                // reused. The fields are pointed at _data.diagram.resource and the "diagram/"
                // subfolder, ClickDownload starts it, and onComplete is swapped for the finishing
                // handler. _data.diagram must be non-null on this path.
                if(itemDetail.IsNeedQuizDiagramData(_data)){
                    // The spinner is turned off before the diagram stage starts.
                    AppManager.Instance.EnableSpinnerUI(false);
                    AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                    AppManager.Instance.versionBookData = _data.diagram.resource.version;
                    AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                    AppManager.Instance.bIsDownloadDiagramResource = true;
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                        AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                        AppManager.Instance.ShowDownloadingPopup(false);
                        // SetButton is called again with the same arguments as above, so the
                        // buttons reflect the files just downloaded.
                        itemDetail.SetButton(_data, !_bIsSample);
                    };
                }else{
                    AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                    AppManager.Instance.ShowDownloadingPopup(false);
                    itemDetail.SetButton(_data, !_bIsSample);   //다운로드 완료시점에서 한번 다시 호출
                }
            };
        });

        itemDetail.objBtnContinue.GetComponent<Button>().onClick.RemoveAllListeners();
        itemDetail.objBtnContinue.GetComponent<Button>().onClick.AddListener(() =>
        {
            // A use value other than 1 (for example 0) only plays the touch sound. Nothing is
            // stored, downloaded or opened.
            if(_data.use != 1){ //구매하지 않은 book을 클릭
                AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_lobby_sfx_touch, 0.50f);
                return;
            }
            AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_common_button_default_in, 0.50f);
            // Status "1" takes the reading path: both play flags are cleared,
            // ShowBookDetailPopup(false, false) is called, and the book opens in EbookViewer once
            // its files are in place.
            if(!string.IsNullOrEmpty(_data.status) && _data.status.Equals("1")){
                AppManager.Instance.bIsPlayQuiz = false;
                AppManager.Instance.bIsPlayDiagram = false;
                AppManager.Instance.ShowBookDetailPopup(false, false);    //backdim false로
                AppManager.Instance.selectedBookItemDao = _data;
                AppManager.Instance.keyBookData = _data.isbn;
                //이어읽기일때
                //book data 확인
                AppManager.Instance.versionBookData = _data.resource.version;
                if(itemDetail.IsNeedBookData(_data)){ //bookdata가 다운로드 되어있지 않거나 버전이 다를경우
                    //다운로드 창 출력
                    AppManager.Instance.downloadUrlBookData = _data.resource.path;
                    AppManager.Instance.versionBookData = _data.resource.version;
                    AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                    AppManager.Instance.bIsDownloadDiagramResource = false;
                    AppManager.Instance.ShowDownloadingPopup(true);
                    // Whether or not the diagram stage runs, EbookViewer opens only after the last
                    // stage's onComplete fires.
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                        if(itemDetail.IsNeedQuizDiagramData(_data)){  //퀴즈 or 다이어그램 데이터도 확인
                            AppManager.Instance.EnableSpinnerUI(false);
                            AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                            AppManager.Instance.versionBookData = _data.diagram.resource.version;
                            AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                            AppManager.Instance.bIsDownloadDiagramResource = true;
                            AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                            AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                                AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                                AppManager.Instance.ShowDownloadingPopup(false);
                                AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                            };
                        }else{
                            AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                            AppManager.Instance.ShowDownloadingPopup(false);
                            AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                        }
                    };
                }else{
                    //도서 데이터가 있을 경우 로드
                    AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                }
                 // This return keeps the quiz/diagram path below from also running for status "1".
                 return;
            }
            //status == null | 2 | 3
            if(string.IsNullOrEmpty(_data.status)){
                AppManager.Instance.bIsPlayQuiz = true;
                AppManager.Instance.bIsPlayDiagram = false;
            }else{
                AppManager.Instance.bIsPlayQuiz = _data.status.Equals("2");
                AppManager.Instance.bIsPlayDiagram = _data.status.Equals("3");
            }

            // Unlike the reading path, this path does not call ShowBookDetailPopup, and
            // versionBookData is set only inside the download branch.
            AppManager.Instance.selectedBookItemDao = _data;
            AppManager.Instance.keyBookData = _data.isbn;

            //book data 확인
            if(itemDetail.IsNeedBookData(_data)){ //bookdata가 다운로드 되어있지 않거나 버전이 다를경우
                //다운로드 창 출력
                AppManager.Instance.downloadUrlBookData = _data.resource.path;  //book data 다운로드
                AppManager.Instance.versionBookData = _data.resource.version;
                AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                AppManager.Instance.bIsDownloadDiagramResource = false;
                AppManager.Instance.ShowDownloadingPopup(true);
                // After the book files finish, the diagram files are checked, so one click can run
                // two downloads in a row before BookQuizDiagram opens.
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                    if(itemDetail.IsNeedQuizDiagramData(_data)){  //퀴즈 or 다이어그램 데이터도 확인
                        AppManager.Instance.EnableSpinnerUI(false);
                        AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;  //diagram data 다운로드
                        AppManager.Instance.versionBookData = _data.diagram.resource.version;
                        AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                        AppManager.Instance.bIsDownloadDiagramResource = true;
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                            AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                            AppManager.Instance.ShowDownloadingPopup(false);
                            AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                        };
                    }else{
                        AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                        AppManager.Instance.ShowDownloadingPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                    }
                };
            }else{
                //도서 데이터가 있을 경우 로드
                //퀴즈 or 다이어그램 데이터가 있는지 검사
                if(itemDetail.IsNeedQuizDiagramData(_data)){  //퀴즈 or 다이어그램 데이터도 확인
                    AppManager.Instance.EnableSpinnerUI(false);
                    AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                    AppManager.Instance.versionBookData = _data.diagram.resource.version;
                    AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                    AppManager.Instance.bIsDownloadDiagramResource = true;
                    AppManager.Instance.ShowDownloadingPopup(true);
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                         AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                        AppManager.Instance.ShowDownloadingPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                    };
                }else{
                    // Both data sets are present, so the screen changes at once with no popup.
                    AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                }
            }
        });
        itemDetail.objBtnQuiz.GetComponent<Button>().onClick.RemoveAllListeners();
        // Quiz button: sets bIsPlayQuiz true and bIsPlayDiagram false, then runs the same
        // two-stage file check as the continue button before going to BookQuizDiagram.
        itemDetail.objBtnQuiz.GetComponent<Button>().onClick.AddListener(() =>
        {
            AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_common_button_default_in, 0.50f);

            AppManager.Instance.bIsPlayQuiz = true;
            AppManager.Instance.bIsPlayDiagram = false;
            AppManager.Instance.selectedBookItemDao = _data;
            AppManager.Instance.keyBookData = _data.isbn;
            //book data 확인
            if(itemDetail.IsNeedBookData(_data)){ //bookdata가 다운로드 되어있지 않거나 버전이 다를경우
                //다운로드 창 출력
                AppManager.Instance.downloadUrlBookData = _data.resource.path;  //book data 다운로드
                AppManager.Instance.versionBookData = _data.resource.version;
                AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                AppManager.Instance.bIsDownloadDiagramResource = false;
                AppManager.Instance.ShowDownloadingPopup(true);
                // The first stage only shows the popup and sets onComplete. The diagram stage
                // inside is started with ClickDownload.
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                    if(itemDetail.IsNeedQuizDiagramData(_data)){  //퀴즈 or 다이어그램 데이터도 확인
                        AppManager.Instance.EnableSpinnerUI(false);
                        AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;  //diagram data 다운로드
                        AppManager.Instance.versionBookData = _data.diagram.resource.version;
                        AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                        AppManager.Instance.bIsDownloadDiagramResource = true;
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                            AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                            AppManager.Instance.ShowDownloadingPopup(false);
                            AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                        };
                    }else{
                        AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                        AppManager.Instance.ShowDownloadingPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                    }
                };
            }else{
                //도서 데이터가 있을 경우 로드
                //퀴즈 or 다이어그램 데이터가 있는지 검사
                if(itemDetail.IsNeedQuizDiagramData(_data)){  //퀴즈 or 다이어그램 데이터도 확인
                    AppManager.Instance.EnableSpinnerUI(false);
                    AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                    AppManager.Instance.versionBookData = _data.diagram.resource.version;
                    AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                    AppManager.Instance.bIsDownloadDiagramResource = true;
                    AppManager.Instance.ShowDownloadingPopup(true);
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                         AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                        AppManager.Instance.ShowDownloadingPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                    };
                }else{
                    AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                }
            }
        });
        itemDetail.objBtnDiagram.GetComponent<Button>().onClick.RemoveAllListeners();
        // Diagram button: the same flow as the quiz button with the flags swapped, so quiz is
        // false and diagram is true.
        itemDetail.objBtnDiagram.GetComponent<Button>().onClick.AddListener(() =>
        {
            AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_common_button_default_in, 0.50f);

            AppManager.Instance.bIsPlayQuiz = false;
            AppManager.Instance.bIsPlayDiagram = true;
            AppManager.Instance.selectedBookItemDao = _data;
            AppManager.Instance.keyBookData = _data.isbn;
            //book data 확인
            if(itemDetail.IsNeedBookData(_data)){ //bookdata가 다운로드 되어있지 않거나 버전이 다를경우
                //다운로드 창 출력
                AppManager.Instance.downloadUrlBookData = _data.resource.path;
                AppManager.Instance.versionBookData = _data.resource.version;
                AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                AppManager.Instance.bIsDownloadDiagramResource = false;
                AppManager.Instance.ShowDownloadingPopup(true);
                // Both stages end in BookQuizDiagram. The diagram stage runs only when
                // IsNeedQuizDiagramData says so.
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                    if(itemDetail.IsNeedQuizDiagramData(_data)){  //퀴즈 or 다이어그램 데이터도 확인
                        AppManager.Instance.EnableSpinnerUI(false);
                        AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                        AppManager.Instance.versionBookData = _data.diagram.resource.version;
                        AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                        AppManager.Instance.bIsDownloadDiagramResource = true;
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                            AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                            AppManager.Instance.ShowDownloadingPopup(false);
                            AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                        };
                    }else{
                        AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                        AppManager.Instance.ShowDownloadingPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                    }
                };
            }else{
                //도서 데이터가 있을 경우 로드
                //퀴즈 or 다이어그램 데이터가 있는지 검사
                if(itemDetail.IsNeedQuizDiagramData(_data)){  //퀴즈 or 다이어그램 데이터도 확인
                    AppManager.Instance.EnableSpinnerUI(false);
                    AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                    AppManager.Instance.versionBookData = _data.diagram.resource.version;
                    AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                    AppManager.Instance.bIsDownloadDiagramResource = true;
                    AppManager.Instance.ShowDownloadingPopup(true);
                    AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                         AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                        AppManager.Instance.ShowDownloadingPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                    };
                }else{
                    AppManager.Instance.GoToScreen(eScreenType.BookQuizDiagram);
                }
            }
        });
        itemDetail.objBtnRead.GetComponent<Button>().onClick.RemoveAllListeners();
        // Read button: both flags are false and the target is EbookViewer. If book files must be
        // downloaded, the diagram check still runs after them. If the book files are already
        // present, the viewer opens at once and diagram files are not checked.
        itemDetail.objBtnRead.GetComponent<Button>().onClick.AddListener(() =>
        {
            AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_common_button_default_in, 0.50f);

            AppManager.Instance.bIsPlayQuiz = false;
            AppManager.Instance.bIsPlayDiagram = false;
            AppManager.Instance.selectedBookItemDao = _data;
            AppManager.Instance.keyBookData = _data.isbn;
            
            //book data 확인
            AppManager.Instance.versionBookData = _data.resource.version;
            if(itemDetail.IsNeedBookData(_data)){ //bookdata가 다운로드 되어있지 않거나 버전이 다를경우
                //다운로드 창 출력
                AppManager.Instance.downloadUrlBookData = _data.resource.path;
                AppManager.Instance.versionBookData = _data.resource.version;
                AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                AppManager.Instance.bIsDownloadDiagramResource = false;
                AppManager.Instance.ShowDownloadingPopup(true);
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                    if(itemDetail.IsNeedQuizDiagramData(_data)){  //퀴즈 or 다이어그램 데이터도 확인
                        AppManager.Instance.EnableSpinnerUI(false);
                        AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                        AppManager.Instance.versionBookData = _data.diagram.resource.version;
                        AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                        AppManager.Instance.bIsDownloadDiagramResource = true;
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                            AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                            AppManager.Instance.ShowDownloadingPopup(false);
                            AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                        };
                    }else{
                        AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                        AppManager.Instance.ShowDownloadingPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                    }
                };
            }else{
                //도서 데이터가 있을 경우 로드
                AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
            }
        });
         itemDetail.objBtnReadComplete.GetComponent<Button>().onClick.RemoveAllListeners();
        // The read-complete button's handler has the same body as the read button's; only the
        // object carrying the listener differs.
        itemDetail.objBtnReadComplete.GetComponent<Button>().onClick.AddListener(() =>
        {
            AppManager.Instance.PlayEffect(Constants.SoundEffectKey.sound_common_button_default_in, 0.50f);

            AppManager.Instance.bIsPlayQuiz = false;
            AppManager.Instance.bIsPlayDiagram = false;
            AppManager.Instance.selectedBookItemDao = _data;
            AppManager.Instance.keyBookData = _data.isbn;
            
            //book data 확인
            AppManager.Instance.versionBookData = _data.resource.version;
            // If the book files are missing or outdated, they are downloaded first, then diagram
            // files if needed, and then EbookViewer opens.
            if(itemDetail.IsNeedBookData(_data)){ //bookdata가 다운로드 되어있지 않거나 버전이 다를경우
                //다운로드 창 출력
                AppManager.Instance.downloadUrlBookData = _data.resource.path;
                AppManager.Instance.versionBookData = _data.resource.version;
                AppManager.Instance.currentResourcePath = Constants.ResourcePath;
                AppManager.Instance.bIsDownloadDiagramResource = false;
                AppManager.Instance.ShowDownloadingPopup(true);
                AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                    if(itemDetail.IsNeedQuizDiagramData(_data)){  //퀴즈 or 다이어그램 데이터도 확인
                        AppManager.Instance.EnableSpinnerUI(false);
                        AppManager.Instance.downloadUrlBookData = _data.diagram.resource.path;
                        AppManager.Instance.versionBookData = _data.diagram.resource.version;
                        AppManager.Instance.currentResourcePath = Constants.ResourcePath + "diagram/";
                        AppManager.Instance.bIsDownloadDiagramResource = true;
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().ClickDownload();
                        AppManager.Instance.objPopupDownloading.transform.GetChild(0).GetComponent<DownloadScript>().onComplete = () =>{
                            AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                            AppManager.Instance.ShowDownloadingPopup(false);
                            AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                        };
                    }else{
                        AppManager.Instance.PlayEffectNoOneShot(Constants.SoundEffectKey.sound_study_map_sfx_character_in, 0.50f);
                        AppManager.Instance.ShowDownloadingPopup(false);
                        AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
                    }
                };
            }else{
                //도서 데이터가 있을 경우 로드
                AppManager.Instance.GoToScreen(eScreenType.EbookViewer);
            }
        });
    }
}
}
