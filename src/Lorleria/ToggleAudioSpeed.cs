/*
 * Audio speed picker popup offering 0.8x, 1.0x, 1.2x and 1.5x, with the chosen speed highlighted.
 * Opening it shows a blocking overlay and swaps the speed button label for a clone, and closing it
 * restores them. Choosing a speed updates both labels and stores the speed on ebookViewerScript.
 * It then applies the speed with ChangeAudioSpeed and saves the index in PlayerPrefs. As in the
 * zoom popup, a press on anything not tagged "ToggleButton" closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Lorleria
{
    public class ToggleAudioSpeed : MonoBehaviour
    {
        public EbookViewerScript ebookViewerScript;

        public TextMeshProUGUI textAudioSpeed;
        public TextMeshProUGUI textAudioSpeedClone;

        public GameObject objBlockScreen;
        public GameObject objBtnText;

        public TextMeshProUGUI[] textSpeed;
        public GameObject[] objSelectedBG;
        private Color colorGray;
        private Color colorOrange;

        
        /// <summary>
        /// Colors are cached once; the overlay starts hidden until the popup opens.
        /// </summary>
        private void Awake()
        {            
            colorGray = Extention.hexToColor("#636466");
            colorOrange = Extention.hexToColor("#f47920");

            objBlockScreen.SetActive(false);
        }

        private void OnEnable()
        {
            objBlockScreen.SetActive(true);
            textAudioSpeedClone.gameObject.SetActive(false);

            // Maps the viewer's current speed back to a button index. A value matching none of the
            // four leaves index 0 highlighted.
            float speedRate = ebookViewerScript.fAudioSpeed;
            int selectedIndex = 0;
            if (speedRate == 0.8f) {
                selectedIndex = 0;
            }
            else if (speedRate == 1f) {
                selectedIndex = 1;
            }
            else if (speedRate == 1.2f) {
                selectedIndex = 2;
            }
            else if (speedRate == 1.5f) {
                selectedIndex = 3;
            }

            SelectedSpeed(selectedIndex);
            // The original label is hidden before the clone is shown, so only one of them is
            // visible at a time.
            objBtnText.SetActive(false);
            textAudioSpeedClone.gameObject.SetActive(true);
        }

        private void OnDisable() {
            // Reverses OnEnable so the normal label is visible again once the popup closes.
            objBlockScreen.SetActive(false);
            textAudioSpeedClone.gameObject.SetActive(false);
            objBtnText.SetActive(true);
        }

        /// <summary>
        /// 배속 선택 함수
        /// </summary>
        private void SelectedSpeed(int _index)
        {
            // The loop runs over objSelectedBG, so textSpeed needs at least as many entries. An
            // index outside the range leaves every option gray and unselected.
            for (int ii = 0; ii < objSelectedBG.Length; ii++) {
                if (ii == _index)
                {
                    textSpeed[ii].color = Color.white;
                    objSelectedBG[ii].SetActive(true);
                }
                else
                {
                    textSpeed[ii].color = colorGray;
                    objSelectedBG[ii].SetActive(false);
                }
            }
        }

        /// <summary>
        /// 배속을 선택 했을 때 호출되는 함수
        /// </summary>
        public void ClickToggleSpeed(int _index)
        {
            Debug.Log("ClickToggleSpeed " + _index.ToString());

            SelectedSpeed(_index);

            // Only indexes 0 to 3 change the label and the speed. Any other index keeps the
            // previous values but still goes through the steps below.
            if(_index == 0)
            {
                textAudioSpeed.text = "0.8x";
                ebookViewerScript.fAudioSpeed = 0.8f;
            }
            else if(_index == 1)
            {
                textAudioSpeed.text = "1.0x";
                ebookViewerScript.fAudioSpeed = 1f;
            }
            else if(_index == 2)
            {
                textAudioSpeed.text = "1.2x";
                ebookViewerScript.fAudioSpeed = 1.2f;
            }
            else if(_index == 3)
            {
                textAudioSpeed.text = "1.5x";
                ebookViewerScript.fAudioSpeed = 1.5f;
            }

            // The clone copies the label so both show the same speed.
            textAudioSpeedClone.text = textAudioSpeed.text;            

            // Passes the stored speed, so the viewer applies the value just set.
            ebookViewerScript.ChangeAudioSpeed(ebookViewerScript.fAudioSpeed);

            // Saves the button index rather than the speed value.
            PlayerPrefs.SetInt("Ebook_AudioSpeedIndex", _index);
        }
        
        private float rayCastDistance = 25f;
        private Vector3 touchPos, touchOrigin;
        private RaycastHit hitObject;
        private bool onTouchHold;

        private void Update()
        {
            // Same close-on-outside-press check as in PopupPageZoom, run every frame while the
            // press is held.
            if (Input.GetMouseButton(0))
            {
                PointerEventData pointer = new PointerEventData(EventSystem.current);
                pointer.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                List<RaycastResult> raycastResults = new List<RaycastResult>();

                EventSystem.current.RaycastAll(pointer, raycastResults);
                bool isTaggingButton = false;

                foreach (RaycastResult result in raycastResults) {
                    if (result.gameObject.CompareTag("ToggleButton")) {
                        isTaggingButton = true;
                        break;
                    }
                }

                if (!isTaggingButton) {
                    this.gameObject.SetActive(false);
                }
            }
        }
    }
}
