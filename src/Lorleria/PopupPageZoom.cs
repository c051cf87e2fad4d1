/*
 * Zoom popup that stretches the vertical page images of two page objects according to a slider. On
 * enable it reads the current page sprite and the layout size to fix the height range. Each slider
 * change then switches both pages to horizontal mode at zero, or to vertical mode with a scaled
 * height, and it hides the previous and next screen buttons while zoomed. A press that lands on no
 * object tagged "ToggleButton" closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

namespace Lorleria
{
    public class PopupPageZoom : MonoBehaviour
    {
        public EbookViewerScript ebookViewerScript;
        public Slider zoomSlider;

        public EbookPageObject firstPageObj, secondPageObj;

        public float fMaxWidth;
        public float fMinHeight, fMaxHeight, fMultifulHeight;


        private void OnEnable() {
            // Skipped until loading has finished; the range then stays as it was after the last
            // enable.
            if (!AppManager.Instance.bIsLoadingComplete) return;

            var curPageObj = ebookViewerScript.GetCurrentPageObject();
            if (curPageObj == null) return;

            var imgSprite = curPageObj.imgPage01.sprite;
            int imgWidth = imgSprite.texture.width;
            int imgHeight = imgSprite.texture.height;

            fMaxWidth = firstPageObj.objHorizonMode.GetComponent<RectTransform>().rect.width;
            fMinHeight = firstPageObj.objHorizonMode.GetComponent<RectTransform>().rect.height;
            // Height the page image would have at full layout width with its aspect ratio kept: a
            // 1200x1440 texture in a 1000-wide layout gives 1200.
            fMaxHeight = (imgHeight * fMaxWidth) / imgWidth;

            // Extra height the slider can add on top of fMinHeight.
            fMultifulHeight = fMaxHeight - fMinHeight;
        }

        public void OnZoomSliderValueChanged() {
            if (!AppManager.Instance.bIsLoadingComplete) return;

            float scaleValue = zoomSlider.value;            

            // Values at or near zero count as unzoomed and return both pages to the horizontal
            // layout.
            if (scaleValue <= 0.0001f) {
                firstPageObj.SetHorizonMode();
                secondPageObj.SetHorizonMode();

                ebookViewerScript.objBtnPrevScreen.SetActive(true);
                ebookViewerScript.objBtnNextScreen.SetActive(true);
            }
            else {
                firstPageObj.SetVerticalMode();
                secondPageObj.SetVerticalMode();

                ebookViewerScript.objBtnPrevScreen.SetActive(false);
                ebookViewerScript.objBtnNextScreen.SetActive(false);

                // Height grows linearly with the slider: with fMinHeight 800, fMultifulHeight 400
                // and slider 0.5 the images are 1000 tall. All four images get the same size.
                firstPageObj.imgVerticalPage01.rectTransform.sizeDelta = new Vector2(fMaxWidth, fMinHeight + (fMultifulHeight * scaleValue));
                firstPageObj.imgVerticalPage02.rectTransform.sizeDelta = new Vector2(fMaxWidth, fMinHeight + (fMultifulHeight * scaleValue));

                secondPageObj.imgVerticalPage01.rectTransform.sizeDelta = new Vector2(fMaxWidth, fMinHeight + (fMultifulHeight * scaleValue));
                secondPageObj.imgVerticalPage02.rectTransform.sizeDelta = new Vector2(fMaxWidth, fMinHeight + (fMultifulHeight * scaleValue));
            }
        }

        private float rayCastDistance = 25f;
        private Vector3 touchPos, touchOrigin;
        private RaycastHit hitObject;
        private bool onTouchHold;

        private void Update()
        {
            // Checked every frame while the button or touch is held, so dragging off the tagged
            // buttons also closes the popup.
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
                    // Deactivating this GameObject closes the popup, and OnEnable recomputes the
                    // height range the next time it opens.
                    this.gameObject.SetActive(false);
                }
            }
        }
    }
}
