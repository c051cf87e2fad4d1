/*
 * Drives one e-book page view and switches it between layouts by toggling objHorizonMode and
 * objVerticalMode: a side-by-side horizontal layout, a scrolling vertical layout, and mobile
 * portrait or landscape layouts. The mobile setters repoint imgPage01 and imgPage02 at the mobile
 * images, so any code that later reads imgPage01 gets whichever image the current mode shows. Back
 * and forward clicks are passed straight to ebookViewerScript. That field must be assigned before
 * those clicks or the mobile setters run. RectData turns a rectangle given as fractions of the
 * page into integer pixel values.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LORLERIA.Content;

namespace Lorleria
{
    /// <summary>
    /// Rectangle stored as fractions of the page size. The getters scale by curWidth or curHeight
    /// and truncate to int, so rectX 0.5 with curWidth 1920 gives posX 960.
    /// </summary>
    [System.Serializable]
    public class RectData {
        /// <summary>
        /// curWidth has no initializer, so posX and width return 0 until it is set.
        /// </summary>
        public float rectX, rectY, rectWidth, rectHeight, curWidth;
        public int posX { get { return (int)(rectX*curWidth); } }
        /// <summary>
        /// Negated because the y offset grows downward from the top edge: rectY 0.25 with curHeight
        /// 1080 gives -270.
        /// </summary>
        public int posY { get { return -(int)(rectY*curHeight); } }
        public int width { get { return (int)(rectWidth*curWidth); } }
        public int height { get { return (int)(rectHeight*curHeight); } }
        public float curHeight = 1080;
            
        public Image imgBox;

        private float orignWidth = 1200;
        private float orignHeight = 1440;

        public RectData(float _orignWidth = 1200, float _orignHeight = 1440) {
            orignWidth = _orignWidth;
            orignHeight = _orignHeight;
        }
    }
    
    public class EbookPageObject : MonoBehaviour 
    {
        // - 공통 부분 -------------------------------------------------------------------
        [HideInInspector] public EbookViewerScript ebookViewerScript;


        [Header("Common Setting")]
        [Header("====================================")]
        [Header("====================================")]
        public int indexPage = -1;


        // - mobile 관련 Setting 부분 ----------------------------------------------------
        [Header("====================================")]
        [Header("====================================")]
        [Header("PC Mode")]
        public bool bLandscapeMode = true;
        
        /// <summary>
        /// Set true only by the mobile setters; OnEnable reads it to skip the scroll reset on
        /// mobile.
        /// </summary>
        public bool bIsMobile;
        public bool bIsVerticalMode;

        public float fImgWidth;     // 페이지 넓이
        public float fImgHeight;    // 페이지 높이

        public GameObject objHorizonMode;
        public GameObject objVerticalMode;

        public GameObject thisUIView;
        public Sprite emptySprite;

        public Image imgPage01;
        public Image imgPage02;

        public Image imgVerticalPage01;
        public Image imgVerticalPage02;
        public ScrollRect scrollRect;

        [Header("====================================")]
        [Header("Mobile Portrait Mode")]
        [Header("====================================")]
        public Image imgPagePortraiteMode;
        public PinchAndDragImage pinchAndDragImage;

        [Header("====================================")]
        [Header("Mobile Landscape Mode")]
        [Header("====================================")]
        public Image imgPageLandscapeMode01;
        public Image imgPageLandscapeMode02;

        



        private void Awake() {
            thisUIView = this.gameObject;
        }

        /// <summary>
        /// Re-enabling a PC page in vertical mode puts the scroll back at the top, since 1 is the
        /// top in a ScrollRect's vertical normalized position.
        /// </summary>
        private void OnEnable()
        {
            if (bIsVerticalMode && !bIsMobile) {
                scrollRect.verticalNormalizedPosition = 1;
            }
        }

        // - public func ------------------------------------------------------------------

        /// <summary>
        /// 이전 스크린 버튼을 클릭하면 호출됨
        /// </summary>
        public void ClickBakcwardScreen() {
            ebookViewerScript.ClickBakcwardScreen();
        }

        /// <summary>
        /// 다음 스크린 버튼을 클릭하면 호출됨
        /// </summary>
        public void ClickForwardScreen() {
            ebookViewerScript.ClickForwardScreen();
        }

        /// <summary>
        /// 가로 모드로 전환
        /// </summary>
        public void SetHorizonMode() {            
            bIsVerticalMode = false;
            objHorizonMode.SetActive(true);
            objVerticalMode.SetActive(false);
        }

        /// <summary>
        /// 세로 모드로 전환
        /// </summary>
        public void SetVerticalMode() {            
            bIsVerticalMode = true;

            // Every entry into vertical mode starts at the top of the first page.
            scrollRect.verticalNormalizedPosition = 1;

            objHorizonMode.SetActive(false);
            objVerticalMode.SetActive(true);
        }

        /// <summary>
        /// 세로 모드 일때 보강자료 화면으로 스크롤 이동
        /// </summary>
        public void SetSecondPagePos() {
            // Works out the normalized scroll position that brings the top of the second page to
            // the top of the view.
            float fMaxHeight = imgVerticalPage01.GetComponent<RectTransform>().rect.height;
            float fMinHeight = objVerticalMode.GetComponent<RectTransform>().rect.height;

            // The formula treats the content as two pages of height fMaxHeight stacked, scrolling
            // over fMaxHeight*2 - fMinHeight pixels with 1 at the top. For example, a page of 1500
            // and a viewport of 1000 give 1 - 1500/2000 = 0.25.
            float _rate = 1-(fMaxHeight / (fMaxHeight*2 - fMinHeight));

            // Tweens over 0.3 seconds; false turns off DOTween's snapping to whole pixels.
            scrollRect.DOVerticalNormalizedPos( _rate, 0.3f, false);

            Debug.Log("fMaxHeight " + fMaxHeight);
            Debug.Log("fMinHeight " + fMinHeight);
            Debug.Log("_rate " + _rate);
        }

        /// <summary>
        /// 세로 모드 일때 첫 번째 페이지로 스크롤 이동
        /// </summary>
        public void SetFirstPagePos() {
            // Same 0.3 second tween, back to the top.
            scrollRect.DOVerticalNormalizedPos( 1, 0.3f, false);
        }

        /// <summary>
        /// Portrait shows the vertical container, and imgPage01 now points at the single portrait
        /// image.
        /// </summary>
        public void SetMobliePortraitMode() {
            bIsMobile = true;
            bIsVerticalMode = true;

            objHorizonMode.SetActive(!bIsVerticalMode);
            objVerticalMode.SetActive(bIsVerticalMode);

            imgPage01 = imgPagePortraiteMode;
            // Hands the viewer reference to the pinch and drag handler, so ebookViewerScript must
            // already be set.
            pinchAndDragImage.ebookViewerScript = ebookViewerScript;
        }

        public void SetMoblieLandscapeMode() {
            bIsMobile = true;
            bIsVerticalMode = false;

            objHorizonMode.SetActive(!bIsVerticalMode);
            objVerticalMode.SetActive(bIsVerticalMode);

            // Landscape switches both page slots to the landscape images.
            imgPage01 = imgPageLandscapeMode01;
            imgPage02 = imgPageLandscapeMode02;

            pinchAndDragImage.ebookViewerScript = ebookViewerScript;
        }
    }
}
