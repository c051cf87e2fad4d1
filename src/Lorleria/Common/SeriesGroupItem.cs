/*
 * A series row in the book list, whose grid holds book tiles. While the row is enabled, it polls
 * every 0.1 s and works out each tile's vertical position from its own local y, the row's y and
 * tfParentContent's y. It loads covers for tiles inside a window and destroys covers for tiles
 * outside it, so only roughly visible covers stay loaded. tfParentContent is read only after the
 * first waits, so it must be assigned by then.
 */
namespace Lorleria.Common
{
    using DG.Tweening;
    using Lorleria.Http;
    using Lorleria.Main;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using System.Collections;
    using System.Collections.Generic;
    using TMPro;

    public class SeriesGroupItem : MonoBehaviour
    {

        public int Idx;
        public Button btnSeriesInfo;
        public TextMeshProUGUI textSeriesName, textSeriesCnt;
        public ImageLoader seriesIcon;
        public Image imgCourse;
        public Sprite[] SpritesCourse;
        public GameObject objCompleteMark;

        public GameObject prefabItem;
        public Transform tfContent;
        public Transform tfParentContent;

        public int currentBookIdx = 0, currentTopicIdx = 0;
        /// <summary>
        /// Cached grid width; the list recomputes columns and spacing only when the measured width
        /// differs from it.
        /// </summary>
        public float rectWidth = 0;
        public SeriesDao seriesDao;
        public List<BookItem> items = new List<BookItem>();

        private float _screenHeight;
        private Transform _thisTf;
        /// <summary>
        /// Seeds items from children already in the grid.
        /// </summary>
        void Awake()
        {
            _screenHeight = Screen.height;
            _thisTf = transform;
            items.Clear();
            for (var i = 0; i < tfContent.childCount; i++)
            {
                items.Add(tfContent.GetChild(i).GetComponent<BookItem>());
            }
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }
        /// <summary>
        /// Polling runs only while enabled; OnDisable stops it.
        /// </summary>
        private void OnEnable()
        {
            StartCoroutine(CoBookItemCheck());
        }

        public IEnumerator CoBookItemCheck()
        {
            yield return null;

            while (true)
            {
                yield return new WaitForSeconds(0.1f);
                var _tfParentcontentPos = tfParentContent.localPosition.y;
                var _seriesGroupItemPos = _thisTf.localPosition.y;
                foreach (var item in items)
                {
                    var childY = item.transform.localPosition.y + _tfParentcontentPos + _seriesGroupItemPos;
                    // Window is below 450 and above the negative screen height; the screen height
                    // is read once in Awake.
                    if (childY < 450 && childY > -_screenHeight)
                    {
                        // A cover is requested only if it is neither loading nor complete, so each
                        // on-screen tile asks for its cover once per visit.
                        if (item.imageLoader.bIsLoading == false && item.imageLoader.bIsCompleteImage == false)
                        {
                            Debug.Log($"book ReloadCoverImg position {childY} cover {item.daoBookData.cover}");
                            item.imageLoader.gameObject.SetActive(true);
                            item.imageLoader.GetCoverImg(item.daoBookData.cover);
                        }                        
                    }
                    else
                    {
                        if (item.imageLoader.gameObject.activeSelf)
                        {
                            Debug.Log($"book DestroyCoverImg position {childY}");
                            item.imageLoader.DestroyCoverImg();
                            item.imageLoader.gameObject.SetActive(false);
                            // Flags are reset so the cover is fetched again if the tile scrolls
                            // back into the window.
                            item.imageLoader.bIsCompleteImage = false;
                            item.imageLoader.bIsLoading = false;
                        }
                        
                    }
                }
            }
        }
    }
}
