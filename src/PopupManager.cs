/*
 * Builds one popup at startup, with a message and two buttons, and reuses it for every popup type.
 * ShowPopup stores the sender and callback and fills the texts, falling back to localized strings
 * keyed by the type name. A click closes the popup first, then calls the stored callback with the
 * sender and the button pressed. Only one pending callback is kept, so showing another popup
 * replaces it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public enum ePopupType
{
    MsgPopup,
    MsgPopupTwoBtn,
    AppQuitCancel,
    LogOut,
    UpdateForce,
    UpdateChoice,
    ErrorInitMsg,
    ErrorLoginUserID,
    ErrorLoginPWD,
    ResponseResultActionStay,
    ResponseResultActionExit,
    BookNextStep,
    BookNextStepResult,
}

public enum ePopupTypeResult
{
    ButtonOneClick,
    ButtonTwoClick,
}

public delegate void CallbackPopup(System.Object sender, ePopupTypeResult result);

public class PopupManager : MonoBehaviour
{
    public static PopupManager Instance;

    private GameObject objPopup;
    private TextMeshProUGUI textMsg, textBtnOne, textBtnTwo;
    private Button btnTwo;

    private System.Object popupSender;
    private CallbackPopup popupCallback;

    private void Awake()
    {
        Instance = this;

        objPopup = new GameObject("Popup");
        objPopup.transform.SetParent(transform);
        textMsg = MakeText(objPopup.transform);
        textBtnOne = MakeText(MakeButton("BtnOne", ePopupTypeResult.ButtonOneClick).transform);
        btnTwo = MakeButton("BtnTwo", ePopupTypeResult.ButtonTwoClick);
        textBtnTwo = MakeText(btnTwo.transform);
        objPopup.SetActive(false);
    }

    private TextMeshProUGUI MakeText(Transform parent)
    {
        TextMeshProUGUI text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        text.transform.SetParent(parent);
        return text;
    }

    private Button MakeButton(string _name, ePopupTypeResult _result)
    {
        Button btn = new GameObject(_name).AddComponent<Button>();
        btn.transform.SetParent(objPopup.transform);
        btn.onClick.AddListener(() => ClickButton(_result));
        return btn;
    }

    // 버튼 1개 : 닫기/확인(ButtonOneClick), 버튼 2개 : 취소(ButtonOneClick) / 확인(ButtonTwoClick)
    public void ShowPopup(System.Object sender, ePopupType type, string msg, CallbackPopup callback, string btn1 = null, string btn2 = null)
    {
        // These types show the second button; every other type shows button one only.
        bool bIsTwoBtn = type == ePopupType.MsgPopupTwoBtn || type == ePopupType.AppQuitCancel || type == ePopupType.LogOut
                         || type == ePopupType.UpdateChoice || type == ePopupType.BookNextStep || type == ePopupType.BookNextStepResult;

        popupSender = sender;
        popupCallback = callback;

        // An empty msg uses the key "popup_" plus the enum name, such as "popup_LogOut"; the
        // button keys add "_btn1" and "_btn2". Button texts fall back only when null, so an empty
        // string gives a blank label.
        textMsg.text = string.IsNullOrEmpty(msg) ? LocalizeData.GetString("popup_" + type) : msg;
        textBtnOne.text = btn1 ?? LocalizeData.GetString("popup_" + type + "_btn1");
        textBtnTwo.text = btn2 ?? LocalizeData.GetString("popup_" + type + "_btn2");
        btnTwo.gameObject.SetActive(bIsTwoBtn);
        objPopup.SetActive(true);

        Debug.Log($"[Popup {type}] {textMsg.text} [BtnOne: {textBtnOne.text}]" + (bIsTwoBtn ? $" [BtnTwo: {textBtnTwo.text}]" : ""));
    }

    private void ClickButton(ePopupTypeResult result)
    {
        // Sender and callback are saved before ClosePopup clears them. A callback that opens a new
        // popup therefore keeps its new state instead of having it wiped.
        System.Object sender = popupSender;
        CallbackPopup callback = popupCallback;

        ClosePopup();
        if (callback != null) callback(sender, result);
    }

    public bool CheckShowPopup()
    {
        return objPopup.activeSelf;
    }

    public void ClosePopup()
    {
        popupCallback = null;
        popupSender = null;
        objPopup.SetActive(false);
    }
}
