/*
 * Drives the slide-in side menu: each navigation button plays a click sound, tints the menu icon,
 * switches screens through AppManager, clears the screen history and closes the drawer. ShowDrawer
 * is the single open/close path; it animates the panel and, once app loading is complete,
 * refreshes the word objects and redraws the avatar from RequestManager. SetAvatar fills in
 * defaults for missing avatar parts before equipping them.
 */
using DG.Tweening;
using TMPro;
using Lorleria.Http;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Lorleria
{
    public class DrawerScript : MonoBehaviour
    {
        public TextMeshProUGUI	textName, textID, textAppVersion;
        public CanvasGroup		canvasGroupOverlay;
        public RectTransform	rectTfDrawer;
        public Image            imgMenuIcon;

        //  # 210510 data 추가
        [SerializeField] GameObject[]   objWords;   // 맛보기 되면 켜준다.

        //  # 210511
        public SkinControlGraphic skinControlGraphic;
        

        /// <summary>
        /// Start hides the drawer, so the panel begins off-screen at x = -720 whatever its position
        /// in the scene.
        /// </summary>
        void Start ()
        {
            textAppVersion.text = AppManager.Instance.strClientBuildVersion;
            ShowDrawer(false);
        }

        //  # 210510 메인 뷰 클릭
        public void ClickMain ()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            // Main gets a white menu icon; every other destination uses the grey #7C7C7C.
            imgMenuIcon.color = Color.white;

            AppManager.Instance.GoToScreen(eScreenType.Main);
            AppManager.Instance.ResetHistoryScreen();
            ShowDrawer(false);
        }

        //  # 210510 데이터 뷰 클르
        public void ClickMVA ()
        {
            // When MVA is disabled the click does nothing. In the popup, only the second button
            // opens MVA; the first just closes it.
            if (AppManager.Instance.bIsEnableMva)
            {
                PopupManager.Instance.ShowPopup(this, ePopupType.MsgPopupTwoBtn, LocalizeData.GetString("popup_open_mva"), (sender, result) =>
                {
                    if (result == ePopupTypeResult.ButtonOneClick)
                    {

                    }
                    else if (result == ePopupTypeResult.ButtonTwoClick)
                    {
                        Extention.OpneMVA();
                    }
                });
            }
        }

        public void ClickMyCalendar ()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            imgMenuIcon.color = Extention.hexToColor("#7C7C7C");

            // The flag is set on the CourseScript of the BookCourse view's first child before
            // GoToScreen. That child must carry a CourseScript, or GetComponent returns null and
            // this line throws.
            AppManager.Instance.GetUIView(eScreenType.BookCourse).transform.GetChild(0).GetComponent<CourseScript>().bIsFirstSetting = true;
            AppManager.Instance.GoToScreen(eScreenType.BookCourse);

            AppManager.Instance.ResetHistoryScreen();
            ShowDrawer(false);
        }

        public void ClickSearch (int topicIdx = 0)
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");

            // The topic index is stored before navigating. Calls without an argument reset it to
            // 0.
            AppManager.Instance.indexTopic = topicIdx;
            imgMenuIcon.color = Extention.hexToColor("#7C7C7C");
            AppManager.Instance.GoToScreen(eScreenType.BookSearch);
            AppManager.Instance.ResetHistoryScreen();
            ShowDrawer(false);
        }

        public void ClickMyCollection ()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            imgMenuIcon.color = Extention.hexToColor("#7C7C7C");
            AppManager.Instance.GoToScreen(eScreenType.BookCollection);
            AppManager.Instance.ResetHistoryScreen();
            ShowDrawer(false);
        }

        public void ClickSetting ()
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            imgMenuIcon.color = Extention.hexToColor("#7C7C7C");
            AppManager.Instance.GoToScreen(eScreenType.Setting);
            AppManager.Instance.ResetHistoryScreen();
            ShowDrawer(false);
        }

        public void ClickCloseDrawer ()
        {
            ShowDrawer(false);
        }

        public void ShowDrawer (bool _bIsShow)
        {
            canvasGroupOverlay.gameObject.SetActive(_bIsShow);
            // Opening fades in instantly (duration 0) while the panel slides to x = 0. Closing
            // fades out and slides to x = -720, both over 0.25 seconds.
            rectTfDrawer.GetComponent<CanvasGroup>().DOFade(_bIsShow ? 1 : 0, _bIsShow ? 0 : 0.25f);
            rectTfDrawer.DOAnchorPosX(_bIsShow ? 0 : -720, 0.25f);

            // The menu icon is hidden while the drawer is open and shown again when it closes.
            imgMenuIcon.gameObject.SetActive(!_bIsShow);

            // Before loading completes, only the visual toggle above runs: no sound, word objects
            // or avatar update. This covers the call from Start.
            if (AppManager.Instance.bIsLoadingComplete == false) return;

            if(_bIsShow)
            {
                AppManager.Instance.PlayEffect("sound_lobby_sfx_profile_popup");
            }

            // Word objects follow bIsEnableMva on every open and close, so a change to that flag
            // shows the next time the drawer toggles.
            foreach (var item in objWords)
            {
                item.SetActive(AppManager.Instance.bIsEnableMva);
            }

            SetAvatar(RequestManager.Instance.avatar);
        }

        public void ClickLogout()
        {
            PopupManager.Instance.ShowPopup(this, ePopupType.LogOut, null, (sender, result) => 
            {
                // Only the second button confirms logout. AppManager logs out, the menu UI is
                // hidden and the Stem_Landscape scene is reloaded.
                if(result == ePopupTypeResult.ButtonTwoClick)
                {
                    AppManager.Instance.LogOut();
                    AppManager.Instance.EnableMenuUI(false);
                    SceneManager.LoadScene("Stem_Landscape");
                }
            });
        }

        #region Avatar
        public void SetAvatar(Lorleria.Http.Avatar _data)
        {
            // A null avatar becomes an empty Avatar, so every part falls back to its default
            // below.
            if (_data == null) _data = new Lorleria.Http.Avatar();

            // hair
            string _hair = string.IsNullOrEmpty(_data.hair) ? "hair_default" : _data.hair;
            skinControlGraphic.Equip(ItemType.Hair, _hair);

            // face
            string _face = string.IsNullOrEmpty(_data.face) ? "face_default" : _data.face;
            skinControlGraphic.Equip(ItemType.Face, _face);

            string _cap = string.IsNullOrEmpty(_data.cap) ? "" : _data.cap;
            string _msg = string.IsNullOrEmpty(_data.message) ? "" : _data.message;

            // Cap takes precedence over message: cap "" with message "m1" equips the Message item.
            // When both are empty, the Cap slot is unequipped.
            if ( !string.IsNullOrEmpty(_cap)) skinControlGraphic.Equip(ItemType.Cap, _cap);
            else if (!string.IsNullOrEmpty(_msg)) skinControlGraphic.Equip(ItemType.Message, _msg);
            else skinControlGraphic.UnEquip(ItemType.Cap);

            // 몸통은 디폴트도 옷이 있어요.
            string _body = string.IsNullOrEmpty(_data.body) ? "body_default" : _data.body;
            Debug.Log("_body " + _body);
            skinControlGraphic.Equip(ItemType.Body, _body);

            // costume
            string _costume = string.IsNullOrEmpty(_data.costume) ? "" : _data.costume;
            // Costume is equipped only when non-empty; unlike the cap slot, there is no UnEquip
            // call for an empty costume.
            if (!string.IsNullOrEmpty(_costume)) skinControlGraphic.Equip(ItemType.Costume, _costume);

            // The Idle0 animation is applied after all parts are equipped.
            Extention.ChangeAnimation(skinControlGraphic.skeletonGraphic, "Idle0");
        }
        #endregion
    }
}
