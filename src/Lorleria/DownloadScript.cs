using BestHTTP;
using System;
using System.Collections;
using System.Collections.Generic;
using Lorleria.Http;
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace Lorleria
{
    //  # 210603
    // DownloadWindow - 다운로드 도중(다운로드중 팝업창이 있을 경우) 컨트롤러(버튼) 처리.
    public class DownloadScript : MonoBehaviour, IFileDownloaderListener
    {
        public TextMeshProUGUI	textReady, textDownloading;
        public Transform        tfHandlerEdge;
        public Image            progressorDownloading;
        private CanvasGroup     canvasGrpReady, canvasGrpDownlading;
        private float           m_fProgressorDownloadingValue = 0;

        public Action	onComplete;

        private bool	bIsStartDownlading = false;

        #region Mobile
        [Header("====================================")]
        [Header("Download Mobile")]
        [Header("====================================")]
        public GameObject			    objInputField;
        public TMP_InputField			inputFieldConfirmNum;
        public TextMeshProUGUI		    textInputField, textPlaceholder;
        public GameObject			    objBtnInputFieldClear;

        public GameObject			    objTextLine01, objTextLine02, objTextLine03;
        public TextMeshProUGUI		    textDownloadStatus, textLine01, textLine02, textLine03;
        public GameObject			    objBtnLteCheckOnOff, objImageCheckLtePass, objEmptySpace, objBtnDownloadStart,
                                        objBtnWifiRetry, objBtnParentsCheck, objBtnAuthNumberRetry, objBtnAuthNumberConfirm, objBtnParentsConfirmFail;

        public Image				    imgDownloadStatus;
        public Sprite[]				    spritesStatus;

        private Color				    colorDeseleted;
        private bool				    bIsSeletedInputField;
        private bool				    bIsLteCheckOnOff;
        
        private enum eDownloadState
        {
            DownloadReady,            // Request		
        }
        #endregion


        #region PC
        [Header("====================================")]
        [Header("Download PC")]
        [Header("====================================")]
        public GameObject		objReady, objReadyExplain, objDownloading, objBackBtn, objOverlay;
        #endregion

        private int m_iFileSize = 3;

        // 초기화는 게체 활성화 될때 1번만 가능
        private void Awake()
        {
            canvasGrpReady = objReady.GetComponent<CanvasGroup>();
            canvasGrpDownlading = objDownloading.GetComponent<CanvasGroup>();

            objOverlay.SetActive(false);
            objBackBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_close");

                transform.parent.gameObject.SetActive(false);
            });

            objBtnDownloadStart.GetComponent<Button>().onClick.AddListener(ClickCheckWifi);

            colorDeseleted = Extention.hexToColor("#939598");
        }

        private void OnEnable()
        {
            if (AppManager.Instance.bIsLoadingComplete == false) return;

            AppManager.Instance.PlayEffectNoOneShot("sound_lobby_sfx_profile_popup");
            bIsStartDownlading = false;

            AppManager.Instance.SetCurrentScreen(eScreenType.Download);

            //  경로에 폴더 없으면 생성
            if (!System.IO.Directory.Exists(Constants.ResourcePath))
            {
                System.IO.Directory.CreateDirectory(Constants.ResourcePath);
                Debug.Log("Directory.CreateDirectory " + Constants.ResourcePath);
            }
            canvasGrpReady.DOFade(1, 0.2f);

            InitShowPCVersion();

        }

        private void OnDisable()
        {
            if(AppManager.Instance.bIsMobilePhone == false)
            {
                objOverlay.SetActive(false);

                if (AppManager.Instance.curScreen == eScreenType.Download)
                {
                    if (AppManager.Instance.preScreen == eScreenType.Webview)
                        AppManager.Instance.webviewScript.CreateWebview();
                    else
                        AppManager.Instance.SetCurrentScreen(AppManager.Instance.preScreen);
                }
            }

            bIsStartDownlading = false;
        }

        #region Common
        // 다운로드 버튼 클릭
        public void ClickDownload()
        {
            Debug.Log("ClickDownload bIsStartDownlading " + bIsStartDownlading);

            if (bIsStartDownlading)
                return;

            bIsStartDownlading = true;
            StartCoroutine(CoStartDownloadingStemBook());
        }

        // 도서 데이터 다운로드
        private IEnumerator CoStartDownloadingStemBook()
        {
            Debug.Log("CoStartDownloadingStemBook ");

            objBackBtn.SetActive(false);
            objDownloading.SetActive(true);

            canvasGrpReady.DOFade(0f, 0.3f);
            canvasGrpDownlading.DOFade(1f, 0.3f);

            m_fProgressorDownloadingValue = 0;
            progressorDownloading.fillAmount = AppManager.Instance.bIsDownloadDiagramResource ? 1 : 0; // 도서데이터를 다운로드 받을때는 여기서는 보이지 않도록함.
            tfHandlerEdge.localEulerAngles = new Vector3(0, 0, 0);

            textDownloading.text = LocalizeData.GetString("text_download_process");

            yield return new WaitForSeconds(0.3f);
            objReady.SetActive(false);

            FileDownloader.doPostDownload(AppManager.Instance.downloadUrlBookData, null, AppManager.Instance.currentResourcePath, this);
        }

        // unlock과정 대기.
        private IEnumerator CoStartDownloading()
        {
            objBackBtn.SetActive(false);
            objDownloading.SetActive(true);

            canvasGrpReady.DOFade(0f, 0.3f);
            canvasGrpDownlading.DOFade(1f, 0.3f);

            m_fProgressorDownloadingValue = 0;
            progressorDownloading.fillAmount = 0;
            tfHandlerEdge.localEulerAngles = new Vector3(0, 0, 0);

            textDownloading.text = LocalizeData.GetString("text_download_process");

            yield return new WaitForSeconds(0.3f);
            objReady.SetActive(false);

            RequestDao request = new RequestDao();
            request.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            request.content = new ContentInfoDao();
            request.content.isbn = AppManager.Instance.keyBookData;
            request.content.version = AppManager.Instance.versionBookData;

            FileDownloader.doPostDownload(AppManager.Instance.downloadUrlBookData, request, Constants.ResourcePath, this);
        }

        #endregion

        #region Implement_IFileDownloaderListener
        public void OnValueChangedDownloading()
        {
            if(m_fProgressorDownloadingValue >= 1)
            {
                progressorDownloading.fillAmount = 1;
                tfHandlerEdge.localEulerAngles = new Vector3(0, 0, 0);
            }
            else
            {
                tfHandlerEdge.localEulerAngles = new Vector3(0, 0, (m_fProgressorDownloadingValue * -360));
            }
        }

        public void OnProgressUpdate(float progress)
        {
            Debug.Log("OnProgressUpdate " + progress);
            m_fProgressorDownloadingValue = progress;

            progressorDownloading.fillAmount = AppManager.Instance.bIsDownloadDiagramResource ? 1 : m_fProgressorDownloadingValue; // 도서데이터를 다운로드 받을때는 여기서는 보이지 않도록함.

            if (m_fProgressorDownloadingValue >= 1)
            {
                progressorDownloading.fillAmount = 1;
                tfHandlerEdge.localEulerAngles = new Vector3(0, 0, 0);
            }
            else
            {
                tfHandlerEdge.localEulerAngles = new Vector3(0, 0, (m_fProgressorDownloadingValue * -360));
            }
        }

        public void OnDownloadComplete(string fileSavedPath)
        {
            bIsStartDownlading = false;

            Debug.Log("OnDownloadComplete " + fileSavedPath);

            m_fProgressorDownloadingValue = 1;
            progressorDownloading.fillAmount = 1;
            tfHandlerEdge.localEulerAngles = new Vector3(0, 0, 0);

            textDownloading.text = LocalizeData.GetString("text_download_process");

            PlayerPrefs.SetString( AppManager.Instance.bIsDownloadDiagramResource? "diagram_"+ AppManager.Instance.keyBookData : AppManager.Instance.keyBookData, AppManager.Instance.versionBookData);

            Debug.Log(string.Format("Client File Exist Log key {0} value {1}", AppManager.Instance.bIsDownloadDiagramResource ? "diagram_" + AppManager.Instance.keyBookData : AppManager.Instance.keyBookData, AppManager.Instance.versionBookData));

            if (onComplete != null)
                onComplete();
        }

        public void OnError(string msg, string requestUrl)
        {
            bIsStartDownlading = false;
            Debug.Log("OnError " + msg);

            PopupManager.Instance.ShowPopup(this, ePopupType.ErrorInitMsg, msg, (sender, result) => 
            {
                if (result == ePopupTypeResult.ButtonOneClick)
                {
                    if (AppManager.Instance.bIsMobilePhone == false)
                    {
                        AppManager.Instance.ShowDownloadingPopup(false);
                    }
                    else
                    {
                        AppManager.Instance.GoToScreen(AppManager.Instance.preScreen);
                    }    
                }
            });
        }

        // 다운로드 취소 버튼 클릭
        public void ClickDownloadCancel()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_close");

            bIsStartDownlading = false;
            FileDownloader.Cancel();

            progressorDownloading.fillAmount = m_fProgressorDownloadingValue;
            tfHandlerEdge.localEulerAngles = new Vector3(0, 0, (m_fProgressorDownloadingValue * -360));

            if (AppManager.Instance.bIsMobilePhone)
            {
                AppManager.Instance.GoToScreen(AppManager.Instance.preScreen);
            }
        }

        #endregion



        #region Mobile Function
        private void InitDataMobile()
        {
        }

        private void SetDownloadState(eDownloadState _state, string _msg = null)
        {
            Debug.Log("SetDownloadState " + _state.ToString());

            InputFieldClear();

            if (_state == eDownloadState.DownloadReady)
            {
                textDownloadStatus.text = LocalizeData.GetString("text_download_info");
                imgDownloadStatus.overrideSprite = spritesStatus[0];
                objInputField.SetActive(false);
                objTextLine01.SetActive(true);
                objTextLine02.SetActive(true);
                objTextLine03.SetActive(true);

                textLine01.text = LocalizeData.GetString("text_download_desc_01");
                textLine02.text = LocalizeData.GetString("text_download_desc_02");
                textLine03.text = LocalizeData.GetString("text_download_desc_03");

                objBtnDownloadStart.SetActive(true);
                objBtnWifiRetry.SetActive(false);
                objBtnParentsCheck.SetActive(false);
                objBtnAuthNumberRetry.SetActive(false);
                objBtnAuthNumberConfirm.SetActive(false);
                objBtnParentsConfirmFail.SetActive(false);

                if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                {
                    objImageCheckLtePass.SetActive(bIsLteCheckOnOff);
                    objBtnLteCheckOnOff.SetActive(true);
                    objEmptySpace.SetActive(false);
                }
                else
                {
                    objBtnLteCheckOnOff.SetActive(false);
                    objEmptySpace.SetActive(true);
                }
            }

            textReady.text = LocalizeData.GetString("text_download_info");
        }
        private void InitShowMobileVersion()
        {
            if (AppManager.Instance.bIsMobilePhone)
            {
                AppManager.Instance.EnableMenuUI(false);
            }
            else if(AppManager.Instance.bIsMobileTablet)
            {
                objOverlay.SetActive(true);
            }

            objReadyExplain.SetActive(true);
            objReady.SetActive(true);
            objDownloading.SetActive(false);
            objBackBtn.SetActive(true);
            
            bIsLteCheckOnOff = true;

            float fFileSize = float.Parse(AppManager.Instance.selectedBookListItemDao.content.size);
            m_iFileSize = (int)(fFileSize * 0.000001f);
            Debug.Log("BookListItemDao.content.size " + AppManager.Instance.selectedBookListItemDao.content.size);
            Debug.Log("m_iFileSize " + m_iFileSize);

#if UNITY_ANDROID || UNITY_IOS
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupManager.Instance.ShowPopup(this, ePopupType.ResponseResultActionStay, LocalizeData.GetString("error_network_disconnect"), (sender, result) =>
                {
                    // do nothing.
                });

                return;
            }
#endif

#if UNITY_ANDROID || UNITY_IOS
            if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                SetDownloadState(eDownloadState.DownloadReady);
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                SetDownloadState(eDownloadState.DownloadReady);
            }
#endif
        }

        public void OnSelectedInputField(bool bSelected)
        {
            bIsSeletedInputField = bSelected;

            if (bIsSeletedInputField)
            {
                textInputField.color = Color.black;
                textPlaceholder.color = Color.black;
            }
            else
            {
                textInputField.color = colorDeseleted;
                textPlaceholder.color = colorDeseleted;
            }

            StopAllCoroutines();
            StartCoroutine(CoSelectedInputField());
        }

        private IEnumerator CoSelectedInputField()
        {
            yield return new WaitForSeconds(0.2f);
            objBtnInputFieldClear.SetActive(bIsSeletedInputField);
        }

        // 다운로드 시작.
        public void StartSlientDownload()
        {
            if (AppManager.Instance.bIsMobilePhone == false && AppManager.Instance.bIsMobileTablet == false)
            {
                ClickDownload();
                return;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupManager.Instance.ShowPopup(this, ePopupType.ResponseResultActionStay, LocalizeData.GetString("error_network_disconnect"), (sender, result) =>
                {
                    // do nothing.
                });

                return;
            }

            if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                ClickDownload();
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                ClickDownload();
            }
        }

        public void ClickCheckWifi()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");

            if (AppManager.Instance.bIsMobilePhone == false && AppManager.Instance.bIsMobileTablet == false)
            {
                ClickDownload();
                return;
            }

#if UNITY_ANDROID || UNITY_IOS
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupManager.Instance.ShowPopup(this, ePopupType.ResponseResultActionStay, LocalizeData.GetString("error_network_disconnect"), (sender, result) =>
                {
                    // do nothing.
                });

                return;
            }
#endif

#if UNITY_ANDROID || UNITY_IOS
            if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                ClickDownload();
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                ClickDownload();
            }
#endif
        }

        public void ClickWifiRetry()
        {
#if UNITY_ANDROID || UNITY_IOS
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupManager.Instance.ShowPopup(this, ePopupType.ResponseResultActionStay, LocalizeData.GetString("error_network_disconnect"), (sender, result) =>
                {
                    // do nothing.
                });

                return;
            }
#endif

#if UNITY_ANDROID || UNITY_IOS
            if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                SetDownloadState(eDownloadState.DownloadReady);
            }
            else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                SetDownloadState(eDownloadState.DownloadReady);
            }
#endif
        }

        public void ClickParentsCheck()
        {
            InputFieldClear();
        }

        public void ClickAuthNumberRetry()
        {
            InputFieldClear();
        }

        public void ClickAuthNumberConfirm()
        {
            if(string.IsNullOrEmpty(inputFieldConfirmNum.text))
            {
                PopupManager.Instance.ShowPopup(RequestManager.Instance.gameObject, ePopupType.ResponseResultActionStay, "입력된 인증번호가 없습니다.", (sender, _result) =>
                {
                });
                return;
            }

            RequestDownloadAuthCode(inputFieldConfirmNum.text);
        }

        // Lte 버튼 클릭. 
        public void ClickCheckLteOnOff()
        {
            bIsLteCheckOnOff = !bIsLteCheckOnOff;
            objImageCheckLtePass.SetActive(bIsLteCheckOnOff);
        }

        // 인풋필드 초기화
        public void InputFieldClear()
        {
            Debug.Log("InputFieldClear");

            inputFieldConfirmNum.text = "";
            textInputField.text = "";
        }
        #endregion
        #region Mobile_RequestHTTP
        private void RequestDownloadAuthCode(string _authCode)
        {
            Debug.Log("RequestDownloadAuthCode");

            AppManager.Instance.EnableSpinnerUI(true);

            RequestDao request = new RequestDao();
            request.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            request.auth = new RequestDownloadAuthDao();
            request.auth.code = _authCode;

            if (bIsLteCheckOnOff)
                request.auth.changeStatus = "Y";
            else
                request.auth.changeStatus = "N";


            RequestManager.Instance.doPost(Constants.DonwloadAuthCodeURL, request,
                //completeEvent		
                (res, responseDao) =>
                {
                    ResultDao result = responseDao.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                    Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);

                    if (ResultDao.IsSucess(result))
                    {
                        AuthResultDao auth = responseDao.auth;

                        if (auth.resultCode == "00")
                        {
                            if(bIsLteCheckOnOff)
                                PlayerPrefs.SetInt("LteCheckOnOff", 1);
                            else
                                PlayerPrefs.SetInt("LteCheckOnOff", 0);

                            ClickDownload();
                        }
                        else
                        {
                            PopupManager.Instance.ShowPopup(this, ePopupType.ResponseResultActionStay, auth.msg, (sender, _result) =>
                            {
                            });
                        }

                        InputFieldClear();
                    }
                    else 
                    {
                        InputFieldClear();
                    }

                    AppManager.Instance.EnableSpinnerUI(false);
                },
                //error event
                (req, res) =>
                {
                PopupManager.Instance.ShowPopup(this, ePopupType.ResponseResultActionStay, res.Message, (sender, _result) =>
                {
                    if(_result == ePopupTypeResult.ButtonOneClick)
                    {
                        AppManager.Instance.GoToPreScreen();
                    }
                });

                AppManager.Instance.EnableSpinnerUI(false);
                }
           );
        }
        #endregion

        #region PC Function
        private void InitShowPCVersion()
        {
            objOverlay.SetActive(true);
            objReadyExplain.SetActive(false);
            objReady.SetActive(true);
            objDownloading.SetActive(false);
            objBackBtn.SetActive(true);

            float fFileSize = 30000000f;
            m_iFileSize = (int) (fFileSize * 0.000001f);
            textReady.text = LocalizeData.GetString("text_download_info");
            Debug.Log( string.Format( "InitShowPCVersion m_iFileSize {0}   Constants.ResourcePath {1}" , m_iFileSize, Constants.ResourcePath) );
        }
        #endregion
    }
}
