/*
 * Drives the settings screen: it shows the app version and offers logout, manual and quit actions.
 * On phones and tablets it also manages an LTE download toggle that turns on only after a
 * server-side parental authorization. Turning the toggle on opens the LTE panel, and a server
 * request moves the panel between the ready, confirm-check and not-found states through
 * SetLteState. Submitting the confirmation code sends a second request, and when that request
 * succeeds the toggle is stored as 1 under the PlayerPrefs key LteCheckOnOff. Turning the toggle
 * off stores 0 and posts a cancel request. bIsLockToggle blocks toggle clicks while CoSetToggleLte
 * brings the toggle visuals in line with the stored value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Lorleria;
using TMPro;
using DG.Tweening;
using Lorleria.Http;
using Lorleria.Vocabulary;

namespace Lorleria
{
    public class SettingScript : MonoBehaviour
    {
        #region Setting Default

        [HeaderAttribute ("====================================")]
        [HeaderAttribute ("Setting Default")]
        [HeaderAttribute ("====================================")]
        public TextMeshProUGUI textVersion;

        /// <summary>
        /// Row holding the LTE toggle; OnEnable shows it only on a phone or tablet and hides it
        /// otherwise.
        /// </summary>
        public GameObject objLteOnOff;
        /// <summary>
        /// Object whose Animator trigger and Toggle.isOn are set from code to mirror
        /// bIsLteCheckOnOff, never read back.
        /// </summary>
        public GameObject uiToggleLte;
        /// <summary>
        /// In-memory copy of the PlayerPrefs key LteCheckOnOff; the inspector value is overwritten
        /// from PlayerPrefs in OnEnable and in the ready state of SetLteState.
        /// </summary>
        [SerializeField] private bool bIsLteCheckOnOff;

        #endregion

        #region Setting Mobile

        [HeaderAttribute ("====================================")]
        [HeaderAttribute ("Setting Mobile")]
        [HeaderAttribute ("====================================")]
        public GameObject objPanelSettings;

        /// <summary>
        /// Parental authorization panel; closing fades its CanvasGroup alpha to 0 before
        /// deactivating it, and reopening resets the alpha to 1.
        /// </summary>
        public GameObject objPanelLteOnOff;
        public GameObject objInputField;
        public TMP_InputField inputFieldConfirmNum;
        public TextMeshProUGUI textInputField;
        public TextMeshProUGUI textPlaceholder;
        /// <summary>
        /// Clear button for the code field, shown or hidden 0.2 s after each focus change.
        /// </summary>
        public GameObject objBtnInputFieldClear;
        public GameObject objTextLine01;
        public GameObject objTextLine02;
        public GameObject objTextLine03;
        public TextMeshProUGUI textDownloadStatus;
        public TextMeshProUGUI textLine01;
        public TextMeshProUGUI textLine02;
        public TextMeshProUGUI textLine03;
        /// <summary>
        /// Which of these buttons and text lines are visible is decided per state in SetLteState.
        /// </summary>
        public GameObject objEmptySpace;
        public GameObject objBtnCloseLte;
        public GameObject objBtnCancel;
        public GameObject objBtnParentsCheck;
        public GameObject objBtnAuthNumberRetry;
        public GameObject objBtnAuthNumberConfirm;
        public GameObject objBtnParentsConfirmFail;
        public Image imgDownloadStatus;
        /// <summary>
        /// Status icons indexed by state: 0 for ready, 1 for confirm check and 2 for not found, so
        /// the array needs at least three entries.
        /// </summary>
        public Sprite[] spritesStatus;
        /// <summary>
        /// Grey applied to the input text and placeholder when the field loses focus; assigned in
        /// Awake.
        /// </summary>
        Color colorDeseleted;

        /// <summary>
        /// Set while CoSetToggleLte is pending; ClickLteCheckOnOff returns early meanwhile, so taps
        /// during the visual resync are ignored.
        /// </summary>
        private bool bIsLockToggle;
        /// <summary>
        /// Last focus state passed to OnSelectedInputField, read after the delay by
        /// CoSelectedInputField.
        /// </summary>
        private bool bIsSeletedInputField;

        /// <summary>
        /// Panel states rendered by SetLteState.
        /// </summary>
        enum eLteState
        {
            ParentsConfirmReady,
            ParentsConfirmCheck,
            NotFoundParents,
        }

        private void Awake()
        {
            textVersion.text = string.Format("Version {0}", Application.version);
            // Button listeners are wired only when the OS type string differs from "0003" and the
            // device is a phone or a tablet; both device branches call the same method, and any
            // other device type gets no listeners.
            if (DeviceManager.GetOSType() != "0003")
            {
                if (DeviceManager.GetDeviceType() == ENUM_Device_Type.Phone)
                {
                    InitDataMobile();
                }
                else if (DeviceManager.GetDeviceType() == ENUM_Device_Type.Tablet)
                {
                    InitDataMobile();
                }
            }
            colorDeseleted = Extention.hexToColor("#939598");
        }

        private void OnEnable()
        {
            // Does nothing until the app has finished loading, so enabling this object during
            // startup neither switches the current screen nor shows the menu.
            if (AppManager.Instance.bIsLoadingComplete == false) return;

            AppManager.Instance.SetCurrentScreen(eScreenType.Setting);
            AppManager.Instance.EnableMenuUI(true);

            if (AppManager.Instance.bIsMobilePhone == true || AppManager.Instance.bIsMobileTablet == true)
            {
                // On a phone the LTE close button starts hidden; on a tablet its current state is
                // left unchanged.
                if (AppManager.Instance.bIsMobilePhone == true)
                {
                    objBtnCloseLte.SetActive(false);
                }

                objPanelSettings.SetActive(true);
                objPanelLteOnOff.SetActive(false);
                objLteOnOff.SetActive(true);

                // Reloads the stored flag every time the screen opens; any non-zero value counts
                // as on.
                if (PlayerPrefs.GetInt("LteCheckOnOff", 0) == 0)
                {
                    bIsLteCheckOnOff = false;
                }
                else
                {
                    bIsLteCheckOnOff = true;
                }
                // Locks the toggle until CoSetToggleLte has applied the stored value.
                bIsLockToggle = true;
                StartCoroutine(CoSetToggleLte());
            }
            else
            {
                objLteOnOff.SetActive(false);
            }
        }

        /// <summary>
        /// Waits 0.2 s, then sets the toggle's Animator trigger and isOn from bIsLteCheckOnOff, and
        /// only then releases the click lock.
        /// </summary>
        IEnumerator CoSetToggleLte()
        {
            yield return new WaitForSeconds(0.2f);
            
            if (bIsLteCheckOnOff == false)
            {
                uiToggleLte.GetComponent<Animator>().SetTrigger("ToggleOFF");
                uiToggleLte.GetComponent<UnityEngine.UI.Toggle>().isOn = false;
            }
            else
            {
                uiToggleLte.GetComponent<Animator>().SetTrigger("ToggleON");
                uiToggleLte.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            }
            bIsLockToggle = false;
        }

        public void ClickLogout()
        {
            // The first popup button only closes it; the second logs out, hides the menu and goes
            // to the login screen.
            PopupManager.Instance.ShowPopup(this, ePopupType.LogOut, null, (object sender, ePopupTypeResult result) => {
                switch (result)
                {
                    case ePopupTypeResult.ButtonOneClick: // 닫은기
                        break;
                    case ePopupTypeResult.ButtonTwoClick: // 로그아웃
                        AppManager.Instance.LogOut();
                        AppManager.Instance.EnableMenuUI(false);
                        AppManager.Instance.GoToScreen(eScreenType.Login);
                        break;
                }
            });
        }

        /// <summary>
        /// Opens the manual in the webview screen, flagged as a PDF, using the manual URL from the
        /// login response, so this needs a completed login.
        /// </summary>
        public void ClickManual()
        {
            AppManager.Instance.bIsPdfWebview = true;
            AppManager.Instance.webviewTitle = LocalizeData.GetString("text_setting_manual");
            AppManager.Instance.webviewUrl = Singleton<RequestManager>.Instance.responseLoginDao.commonUrl.manual;
            AppManager.Instance.GoToScreen(eScreenType.Webview);
        }

        public void ClickQuit()
        {
            // Only the second popup button quits the app; the first just closes the popup.
            PopupManager.Instance.ShowPopup(this, ePopupType.AppQuitCancel, null, (object sender, ePopupTypeResult result) => {
                switch (result)
                {
                    case ePopupTypeResult.ButtonOneClick: // 닫은기
                        break;
                    case ePopupTypeResult.ButtonTwoClick:
                        AppManager.Instance.AppQuit();
                        break;
                }
            });
        }

        #endregion

        #region Setting Mobile

        /// <summary>
        /// AddListener accumulates, so this must run once, as it does from Awake; the cancel and
        /// fail buttons both close the panel through ClickLteCancel.
        /// </summary>
        void InitDataMobile()
        {
            objBtnCancel.GetComponent<Button>().onClick.AddListener(ClickLteCancel);
            objBtnParentsCheck.GetComponent<Button>().onClick.AddListener(ClickParentsCheck);
            objBtnAuthNumberRetry.GetComponent<Button>().onClick.AddListener(ClickAuthNumberRetry);
            objBtnAuthNumberConfirm.GetComponent<Button>().onClick.AddListener(ClickAuthNumberConfirm);
            objBtnParentsConfirmFail.GetComponent<Button>().onClick.AddListener(ClickLteCancel);
            
        }

        #region LTE ON/OFF

        /// <summary>
        /// Toggle tap handler: when LTE is off, it hides the menu and opens the authorization panel
        /// after 0.3 s; when LTE is on, it turns LTE off at once without any authorization.
        /// </summary>
        public void ClickLteCheckOnOff()
        {
            // Ignored while CoSetToggleLte is still applying the stored value.
            if (bIsLockToggle) return;

            Debug.Log("ClickLteCheckOnOff " + bIsLteCheckOnOff);
            if (bIsLteCheckOnOff == false)
            {
                AppManager.Instance.EnableMenuUI(false);
                StartCoroutine(CoClickLteCheckOnOff());
            }
            else
            {
                if (AppManager.Instance.bIsMobilePhone == true)
                {
                    objBtnCloseLte.SetActive(false);
                }

                objPanelSettings.SetActive(true);
                AppManager.Instance.EnableMenuUI(true);

                // The panel is deactivated only when the fade completes, so it fades out rather
                // than vanishing.
                objPanelLteOnOff.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).OnComplete(()=>{
                    objPanelLteOnOff.SetActive(false);
                });

                // Because the flag has just been cleared, the else branch below is the one taken:
                // it stores 0 and posts the cancel request.
                bIsLteCheckOnOff = false;
                bIsLockToggle = true;
                if(bIsLteCheckOnOff)
                {
                    PlayerPrefs.SetInt("LteCheckOnOff", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("LteCheckOnOff", 0);
                    RequestDownloadAuthCodeCancel();
                }

                // Relocks the toggle and resyncs its visuals to off after 0.2 s.
                StartCoroutine(CoSetToggleLte());
            }
        }

        /// <summary>
        /// After 0.3 s, opens the LTE panel in the ready state. On a phone the settings panel is
        /// swapped out and the close button shown; on a tablet both panels stay visible.
        /// </summary>
        IEnumerator CoClickLteCheckOnOff()
        {
            yield return new WaitForSeconds(0.3f);

            if (AppManager.Instance.bIsMobilePhone == true)
            {
                objPanelSettings.SetActive(false);
                objBtnCloseLte.SetActive(true);
            }

            objPanelLteOnOff.SetActive(true);
            // Alpha is reset because a previous close faded it to 0 and left it there.
            objPanelLteOnOff.GetComponent<CanvasGroup>().alpha = 1f;
            SetLteState(eLteState.ParentsConfirmReady);
        }

        /// <summary>
        /// Renders the LTE panel for one state by setting the status text, icon, input field,
        /// description lines and button set, and it always clears the code input first.
        /// </summary>
        private void SetLteState(eLteState _state, string _msg = null)
        {
            Debug.Log("SetLteState " + _state);
            
            InputFieldClear();
            if (_state == eLteState.ParentsConfirmReady)
            {
                objPanelLteOnOff.SetActive(true);

                textDownloadStatus.text = LocalizeData.GetString("text_lte_state_01");
                // The ready state uses icon 0, confirm check uses 1 and not found uses 2.
                imgDownloadStatus.overrideSprite = spritesStatus[0];
                objInputField.SetActive(false);

                objTextLine01.SetActive(true);
                objTextLine02.SetActive(true);
                objTextLine03.SetActive(true);

                textLine01.text = LocalizeData.GetString("text_download_desc_01");
                textLine02.text = LocalizeData.GetString("text_download_desc_02");
                textLine03.text = LocalizeData.GetString("text_download_desc_03");

                objBtnCancel.SetActive(true);
                objBtnParentsCheck.SetActive(true);
                objBtnAuthNumberRetry.SetActive(false);
                objBtnAuthNumberConfirm.SetActive(false);
                objBtnParentsConfirmFail.SetActive(false);

                // The ready state rereads the stored flag, so an abandoned authorization leaves
                // the stored on/off value as it was.
                if (PlayerPrefs.GetInt("LteCheckOnOff", 0) == 0)
                {
                    bIsLteCheckOnOff = false;
                }
                else
                {
                    bIsLteCheckOnOff = true;
                }

                objEmptySpace.SetActive(true);
            }
            else if (_state == eLteState.ParentsConfirmCheck)
            {
                // Confirm check needs a server message to display; a null or empty _msg falls
                // through to NotFoundParents, which then shows its localized default text.
                if (!string.IsNullOrEmpty(_msg))
                {
                    textDownloadStatus.text = _msg;
                    imgDownloadStatus.overrideSprite = spritesStatus[1];
                    inputFieldConfirmNum.text = "";
                    objInputField.SetActive(true);

                    objTextLine01.SetActive(true);
                    objTextLine02.SetActive(true);
                    objTextLine03.SetActive(false);

                    textLine01.text = LocalizeData.GetString("text_download_parents_desc_01");
                    textLine02.text = LocalizeData.GetString("text_download_parents_desc_02");

                    objBtnCancel.SetActive(false);
                    objBtnParentsCheck.SetActive(false);
                    // In this state only retry and confirm are offered; cancel is hidden, so the
                    // panel can be left only through a server result or the close button.
                    objBtnAuthNumberRetry.SetActive(true);
                    objBtnAuthNumberConfirm.SetActive(true);
                    objBtnParentsConfirmFail.SetActive(false);

                    objEmptySpace.SetActive(true);
                }
                else
                {
                    SetLteState(eLteState.NotFoundParents);
                }
            }
            else if(_state == eLteState.NotFoundParents)
            {
                // A server message takes priority; otherwise the localized fallback is shown.
                if (!string.IsNullOrEmpty(_msg))
                {
                    textDownloadStatus.text = _msg;
                }
                else
                {
                    textDownloadStatus.text = LocalizeData.GetString("text_download_parents_fail_info");
                }
                
                imgDownloadStatus.overrideSprite = spritesStatus[2];
                objInputField.SetActive(false);

                objTextLine01.SetActive(true);
                objTextLine02.SetActive(false);
                objTextLine03.SetActive(false);

                textLine01.text = LocalizeData.GetString("text_download_parents_desc_02");

                objBtnCancel.SetActive(false);
                objBtnParentsCheck.SetActive(false);
                objBtnAuthNumberRetry.SetActive(false);
                objBtnAuthNumberConfirm.SetActive(false);
                // Only the fail button remains, and it closes the panel through ClickLteCancel.
                objBtnParentsConfirmFail.SetActive(true);

                objEmptySpace.SetActive(true);
            }
        }

        /// <summary>
        /// Receives the code field's focus state: text and placeholder turn black when focused and
        /// grey otherwise.
        /// </summary>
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
                textPlaceholder.color = colorDeseleted;;
            }

            // Cancels a pending clear-button update so only the latest focus change applies; this
            // stops every coroutine on this component, not only CoSelectedInputField.
            StopAllCoroutines();
            StartCoroutine(CoSelectedInputField());
        }

        IEnumerator CoSelectedInputField()
        {
            yield return new WaitForSeconds(0.2f);
            objBtnInputFieldClear.SetActive(bIsSeletedInputField);
        }

        /// <summary>
        /// Closes the LTE panel without touching the stored flag or the toggle; the fade runs a
        /// frame later in CoClosePanelLteOnOff.
        /// </summary>
        public void ClickLteCancel()
        {
            objPanelSettings.SetActive(true);
            AppManager.Instance.EnableMenuUI(true);

            StartCoroutine(CoClosePanelLteOnOff());
            InputFieldClear();
        }

        IEnumerator CoClosePanelLteOnOff()
        {
            yield return null;

            if (AppManager.Instance.bIsMobilePhone == true)
            {
                objBtnCloseLte.SetActive(false);
            }

            // Deactivation waits for this 0.3 s fade to finish.
            objPanelLteOnOff.GetComponent<CanvasGroup>().DOFade(0f, 0.3f);

            yield return new WaitForSeconds(0.3f);

            objPanelLteOnOff.SetActive(false);
        }

        #endregion

        #region LTE Retry

        /// <summary>
        /// Both the first check and a retry clear the code box and ask the server for a new
        /// authorization.
        /// </summary>
        public void ClickParentsCheck()
        {
            InputFieldClear();
            RequestDownloadAuth();
        }

        #endregion
        #region Auth Number Retry

        /// <summary>
        /// Sends the same request as ClickParentsCheck.
        /// </summary>
        public void ClickAuthNumberRetry()
        {
            InputFieldClear();
            RequestDownloadAuth();
        }

        #endregion
        #region Auth Number Confirm

        public void ClickAuthNumberConfirm()
        {
            // An empty code shows a local popup instead of contacting the server; this popup is
            // attached to the RequestManager object rather than to this component.
            if (string.IsNullOrEmpty(inputFieldConfirmNum.text))
            {
                PopupManager.Instance.ShowPopup(Singleton<RequestManager>.Instance.gameObject, ePopupType.ResponseResultActionStay, "입력된 인증번호가 없습니다.", (object sender, ePopupTypeResult _result) => {
                });
            }
            else
            {
                RequestDownloadAuthCode(inputFieldConfirmNum.text);
            }
        }

        #endregion

        /// <summary>
        /// Clears both the input field and the text component that renders it, so no stale digits
        /// remain in the label.
        /// </summary>
        public void InputFieldClear()
        {
            Debug.Log("InputFieldClear");
            inputFieldConfirmNum.text = "";
            textInputField.text = "";
        }

        /// <summary>
        /// Posts the account access key to the download-auth endpoint while the spinner is shown;
        /// the auth result code in the response picks the next panel state.
        /// </summary>
        private void RequestDownloadAuth()
        {
            Debug.Log("RequestDownloadAuth");
            AppManager.Instance.EnableSpinnerUI(true);

            RequestDao _params = new RequestDao();
            _params.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;

            Singleton<RequestManager>.Instance.doPost(Constants.DonwloadAuthURL, _params,
                (BestHTTP.HTTPResponse res, ResponseDao responseDao) => {
                    var resultDao = responseDao.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
                    Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);
                    // When the outer result is not a success, nothing changes except that the
                    // spinner is hidden.
                    if (ResultDao.IsSucess(resultDao))
                    {
                        var authResultDao = responseDao.auth;
                        // Auth code "00" moves to confirm check, "500020" moves to not found, both
                        // carrying the server message; any other code shows the message in a popup
                        // whose first button returns to the previous screen.
                        if (authResultDao.resultCode == "00")
                        {
                            SetLteState(eLteState.ParentsConfirmCheck, authResultDao.msg);
                        }
                        else if (authResultDao.resultCode == "500020")
                        {
                            SetLteState(eLteState.NotFoundParents, authResultDao.msg);
                        }
                        else
                        {
                            PopupManager.Instance.ShowPopup(this, ePopupType.ResponseResultActionStay, authResultDao.msg, (object sender, ePopupTypeResult _result) => {
                                if (_result == ePopupTypeResult.ButtonOneClick)
                                {
                                    AppManager.Instance.GoToPreScreen();
                                }
                            });
                        }
                    }
                    // Reached on every path of the success callback, so the spinner always clears.
                    AppManager.Instance.EnableSpinnerUI(false);
                }
                , (BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res) => {
                    // Transport failure: shows the response message, and the first button leaves
                    // the screen.
                    PopupManager.Instance.ShowPopup(this, ePopupType.ResponseResultActionStay, res.Message, (object sender, ePopupTypeResult _result) => {
                        if (_result == ePopupTypeResult.ButtonOneClick)
                        {
                            AppManager.Instance.GoToPreScreen();
                        }
                    });
                    AppManager.Instance.EnableSpinnerUI(false);
                }
            );
        }

        /// <summary>
        /// Submits the entered code with changeStatus set to "Y". Auth code "00" switches LTE on
        /// and stores 1, "500040" keeps the panel open, and every other outcome closes the panel
        /// with LTE left off.
        /// </summary>
        private void RequestDownloadAuthCode(string _authCode)
        {
            Debug.Log("RequestDownloadAuthCode");
            AppManager.Instance.EnableSpinnerUI(true);

            RequestDao _params = new RequestDao();
            _params.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;
            _params.auth = new RequestDownloadAuthDao();
            _params.auth.code = _authCode;
            _params.auth.changeStatus = "Y";

            Singleton<RequestManager>.Instance.doPost(Constants.DonwloadAuthCodeURL, _params,
                (BestHTTP.HTTPResponse res, ResponseDao responseDao) => {
                    var resultDao = responseDao.result;
                    Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
                    Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);
                    if (ResultDao.IsSucess(resultDao))
                    {
                        var authResultDao = responseDao.auth;
                        // On success the panel closes with the same fade as a cancel, and the menu
                        // returns.
                        if (authResultDao.resultCode == "00")
                        {
                            if (AppManager.Instance.bIsMobilePhone == true)
                            {
                                objBtnCloseLte.SetActive(false);
                            }
                            objPanelSettings.SetActive(true);
                            
                            AppManager.Instance.EnableMenuUI(true);
                            objPanelLteOnOff.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).OnComplete(()=>{
                                objPanelLteOnOff.SetActive(false);
                            });
                            // The stored value and the toggle visuals are set directly here,
                            // without CoSetToggleLte or the click lock.
                            PlayerPrefs.SetInt("LteCheckOnOff", 1);
                            bIsLteCheckOnOff = true;
                            // The flag has just been set to true, so the ON trigger and isOn =
                            // true are the ones applied.
                            if (bIsLteCheckOnOff == false)
                            {
                                uiToggleLte.GetComponent<Animator>().SetTrigger("ToggleOFF");
                                uiToggleLte.GetComponent<UnityEngine.UI.Toggle>().isOn = false;
                            }
                            else
                            {
                                uiToggleLte.GetComponent<Animator>().SetTrigger("ToggleON");
                                uiToggleLte.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                            }
                        }
                        else if (authResultDao.resultCode == "500040")
                        {
                            if (AppManager.Instance.bIsMobilePhone == true)
                            {
                                objBtnCloseLte.SetActive(true);
                            }
                            objPanelLteOnOff.SetActive(true);
                            PopupManager.Instance.ShowPopup(this, ePopupType.ResponseResultActionStay, authResultDao.msg, (object sender, ePopupTypeResult _result) => {
                            });
                        }
                        else
                        {
                            // Any other auth code closes the panel the same way success does but
                            // leaves LTE off, then shows the server message.
                            if (AppManager.Instance.bIsMobilePhone == true)
                            {
                                objBtnCloseLte.SetActive(false);
                            }
                            objPanelSettings.SetActive(true);
                            
                            AppManager.Instance.EnableMenuUI(true);
                            objPanelLteOnOff.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).OnComplete(()=>{
                                objPanelLteOnOff.SetActive(false);
                            });
                            PopupManager.Instance.ShowPopup(this, ePopupType.ResponseResultActionStay, authResultDao.msg, (object sender, ePopupTypeResult _result) => {
                            });
                        }

                        // The code box is cleared after every auth result, including "500040".
                        InputFieldClear();
                    }
                    else
                    {
                        // A failed outer result closes the panel with no popup and no change to
                        // the stored flag.
                        if (AppManager.Instance.bIsMobilePhone == true)
                        {
                            objBtnCloseLte.SetActive(false);
                        }
                        objPanelSettings.SetActive(true);
                        
                        AppManager.Instance.EnableMenuUI(true);
                        objPanelLteOnOff.GetComponent<CanvasGroup>().DOFade(0f, 0.3f).OnComplete(()=>{
                            objPanelLteOnOff.SetActive(false);
                        });
                        
                        InputFieldClear();
                    }
                    AppManager.Instance.EnableSpinnerUI(false);
                }
                , (BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res) => {
                    // Transport failure: shows the response message, and the first button leaves
                    // the screen.
                    PopupManager.Instance.ShowPopup(this, ePopupType.ResponseResultActionStay, res.Message, (object sender, ePopupTypeResult _result) => {
                        if (_result == ePopupTypeResult.ButtonOneClick)
                        {
                            AppManager.Instance.GoToPreScreen();
                        }
                    });
                    AppManager.Instance.EnableSpinnerUI(false);
                }
            );
        }

        /// <summary>
        /// Posts only the access key to the cancel endpoint; both callbacks are null, so the
        /// outcome goes unobserved and no spinner is shown.
        /// </summary>
        private void RequestDownloadAuthCodeCancel()
        {
            Debug.Log("RequestDownloadAuthCodeCancel");

            RequestDao _params = new RequestDao();
            _params.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;

            Singleton<RequestManager>.Instance.doPost(Constants.DonwloadAuthCodeCancelURL, _params,
                null , null);
        }

        #endregion
    }
}
