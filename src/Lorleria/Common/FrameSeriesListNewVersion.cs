/*
 * Feeds a LoopScrollRect with series rows, each holding a grid of book tiles. The scroll rect
 * calls GetObject and ReturnObject to take series rows from a pool and give them back, and
 * ProvideData to fill a row from seriesDaoList at a given index. Book tiles come from a second
 * pool: each fill releases the row's previous tiles, then takes one tile per book that passes the
 * keyword filter. The items list tracks the series rows currently out of the pool. Start creates
 * both pools and registers this component as both sources, so it must run before the scroll rect
 * asks for rows.
 */
using Lorleria.Farm.zentaro;
using LorleriaText.RoadBook;
using LorleriaText;
using QuokkaIndieStudio.DrawingUITexture;
using UnityEngine.Networking;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using UnityEngine.EventSystems;
using UnityEngine.U2D;
using Rect = UnityEngine.Rect;
using Image = UnityEngine.UI.Image;
using System.Linq;
using Random = UnityEngine.Random;
using Spine.Unity;
using Lorleria.Http;
using Newtonsoft.Json;
using UnityEngine.Pool;

namespace Lorleria.Common
{
    using System;
    using Lorleria.Main;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;
    using UnityEngine.U2D;
    using System.Collections;
    using DG.Tweening;
    using System.Collections.Generic;
    using System.Linq;

    [DisallowMultipleComponent]
    [RequireComponent(typeof(UnityEngine.UI.LoopScrollRect))]
    public class FrameSeriesListNewVersion : MonoBehaviour, UnityEngine.UI.LoopScrollPrefabSource, UnityEngine.UI.LoopScrollDataSource
    {
        /// <summary>
        /// Template cloned by the series pool's create action.
        /// </summary>
        [SerializeField]
        private GameObject _prefabSeries;
        /// <summary>
        /// Template cloned by the book pool's create action.
        /// </summary>
        [SerializeField]
        private GameObject _prefabBook;
        /// <summary>
        /// Scroll content; each row gets it as tfParentContent so the row can work out its books'
        /// on-screen positions.
        /// </summary>
        public Transform tfContent;
        /// <summary>
        /// Indexed directly by the scroll rect's index, so every index it requests must be inside
        /// this list.
        /// </summary>
        public List<SeriesDao> seriesDaoList;
        public string keyword;
        /// <summary>
        /// When true, book tiles are filtered by keyword and titles are passed through
        /// ReplaceHighlightString.
        /// </summary>
        public bool bIsKeyword;
        /// <summary>
        /// Chooses the row icon: 0 shows a course sprite, any other value loads the series badge.
        /// </summary>
        public int idxCombo;

        [HideInInspector]
        public UnityEngine.UI.LoopScrollRect scrollRect;

        // Series Item Pool
        private ObjectPool<GameObject> _poolSeries;

        // Book Item Pool
        private ObjectPool<GameObject> _poolBook;
        private float _widthScrollRect;
        public List<BookItemDao> bookDaoList = new List<BookItemDao>();
        private float _screenHeight, _screenTopPosY = 5f;
        /// <summary>
        /// Reset to false in Start, OnEnable and one frame after culling.
        /// </summary>
        private bool _bIsLoadingItem;

        /// <summary>
        /// Filled by the series pool's get action and emptied by its release action, so it holds
        /// only rows currently in use.
        /// </summary>
        public List<SeriesGroupItem> items;

        /// <summary>
        /// Series pool: no destroy action, collection check on, capacity 10, at most 10000 kept.
        /// Book pool: surplus objects beyond 50 kept are destroyed. With the collection check on,
        /// releasing an object already in the pool throws.
        /// </summary>
        void Start()
        {
            //To initialize the pool object
            _poolSeries = new ObjectPool<GameObject>(() => {
                Debug.Log($"_poolSeries Instantiate {_poolSeries.CountAll}");
                return Instantiate(_prefabSeries);
            },
            (o) => {
                o.GetComponent<SeriesGroupItem>().tfParentContent = tfContent;
                items.Add(o.GetComponent<SeriesGroupItem>());
                o.SetActive(true);
            },
            (o) => {
                // Release action: removes the row from items and parks it under this object,
                // inactive.
                Debug.Log($"LoopScrollPrefabSource ReturnObject {o.GetComponent<SeriesGroupItem>().Idx}");
                items.Remove(o.GetComponent<SeriesGroupItem>());
                o.transform.SetParent(this.transform);
                o.SetActive(false);
            },
            null, true, 10, 10000);

            //To initialize the pool object
            _poolBook = new ObjectPool<GameObject>(() => {
                Debug.Log($"_poolBook Instantiate {_poolBook.CountAll}");
                return Instantiate(_prefabBook);
            },
            (o) => {
                o.SetActive(true);
            },
            (o) => {
                // The tile clears its own pooled state before it is parked inactive under this
                // object.
                o.GetComponent<BookItem>().ClearPoolItem();
                o.transform.SetParent(this.transform);
                o.SetActive(false);
            },
            (o) => Destroy(o), true, 10, 50);

            scrollRect = GetComponent<UnityEngine.UI.LoopScrollRect>();
            scrollRect.prefabSource = this;
            scrollRect.dataSource = this;

            _bIsLoadingItem = false;
            // Measured from the content's parent viewport at start; it is not measured again
            // later.
            _widthScrollRect = tfContent.parent.GetComponent<RectTransform>().rect.width;
            _screenHeight = Screen.height;
        }

        void OnEnable()
        {
            _bIsLoadingItem = false;
            // Forces a generation-0 collection and unloads unreferenced assets each time the list
            // is enabled.
            GC.Collect(0, GCCollectionMode.Forced);
            Resources.UnloadUnusedAssets();
        }

        void OnDisable()
        {
            // Skips the cleanup while the app is still loading.
            if (!AppManager.Instance.bIsLoadingComplete)
            {
                return;
            }
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// For every live row, adds the book's local y, the row's local y and the given offset.
        /// Covers are reloaded inside the window and destroyed outside it. Example: with a screen
        /// height of 1920, a book at -2000 is outside and its active cover is destroyed; a book at
        /// 300 is inside and reloads.
        /// </summary>
        private void BookCoverImgCulling(float _offsetY)
        {
            foreach (var item in items)
            {
                float itemDiff = item.transform.localPosition.y;
                foreach (var book in item.items)
                {
                    float childY = book.transform.localPosition.y + _offsetY + itemDiff;
                    // The window is open at both ends: 450 and -_screenHeight themselves count as
                    // outside.
                    if (childY < 450 && childY > -_screenHeight)
                    {
                        Debug.Log($"book ReloadCoverImg position {childY} cover {book.daoBookData.cover}");
                        book.imageLoader.gameObject.SetActive(true);
                        book.imageLoader.ReloadCoverImg(book.daoBookData.cover);
                    }
                    else
                    {
                        Debug.Log($"book DestroyCoverImg position {childY}");
                        if (book.imageLoader.gameObject.activeSelf)
                        {
                            book.imageLoader.DestroyCoverImg();
                            book.imageLoader.gameObject.SetActive(false);
                        }
                    }
                }
            }
            // Clears the loading flag on the next frame rather than at once.
            StartCoroutine(CoLoadingDelay());
        }
        IEnumerator CoLoadingDelay()
        {
            yield return null;
            _bIsLoadingItem = false;
        }

        /// <summary>
        /// Fills a row the scroll rect already holds. It reuses the row's grid settings unless the
        /// width changed, and always rebuilds the book tiles.
        /// </summary>
        void LoopScrollDataSource.ProvideData(Transform trans, int index)
        {
            Debug.Log($"LoopScrollDataSource ProvideData {index}");
            SeriesGroupItem seriesGroupItem = trans.GetComponent<SeriesGroupItem>();
            SeriesDao seriesDao = seriesDaoList[index];
            // Sorts by seq and writes the result back into the shared SeriesDao, so later reads
            // see the sorted order.
            seriesDao.bookList = seriesDao.bookList.OrderBy(x => x.seq).ToList();
            string seriesName = seriesDao.name;
            string seriesCourseName = seriesDao.courseName;

            #region LoopScrollDataSource
            seriesGroupItem.seriesDao = seriesDao;
            seriesGroupItem.objCompleteMark.SetActive(seriesGroupItem.seriesDao.complete == 1);
            if (idxCombo == 0)
            {
                seriesGroupItem.seriesIcon.gameObject.SetActive(false);
                seriesGroupItem.imgCourse.gameObject.SetActive(true);
                // A course name exactly equal to "Bullfrog" (case-sensitive) picks sprite 1; every
                // other name picks sprite 0.
                seriesGroupItem.imgCourse.overrideSprite = seriesGroupItem.seriesDao.courseName.Equals("Bullfrog") ? seriesGroupItem.SpritesCourse[1] : seriesGroupItem.SpritesCourse[0];
            }
            else
            {
                seriesGroupItem.imgCourse.gameObject.SetActive(false);
                seriesGroupItem.seriesIcon.gameObject.SetActive(true);
                seriesGroupItem.seriesIcon.GetCoverImg(seriesDao.badge, 1);
            }
            seriesGroupItem.textSeriesName.text = bIsKeyword ? seriesName.ReplaceHighlightString(keyword, System.StringComparison.OrdinalIgnoreCase) : seriesName;

            // Rows are reused, so old listeners are removed first; without this, each reuse would
            // stack another click handler.
            seriesGroupItem.btnSeriesInfo.onClick.RemoveAllListeners();
            seriesGroupItem.btnSeriesInfo.onClick.AddListener(() =>
            {
                // The course name is compared in upper case, so "pogo" or "Pogo" selects tab 0;
                // any other name selects tab 1.
                AppManager.Instance.GetUIView(eScreenType.BookCollection).transform.GetChild(0).GetComponent<CollectionScript>().selectedTabIdx = (seriesCourseName.ToUpper().Equals("POGO")) ? 0 : 1;
                AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickMyCollection();
            });
            #endregion

            #region BookItemDao
            // Width of the grid's grandparent rect; the row caches it in rectWidth so the grid is
            // only recomputed when it changes.
            float _width = seriesGroupItem.tfContent.parent.parent.GetComponent<RectTransform>().rect.width;

            if (seriesGroupItem.rectWidth != _width)
            {
                seriesGroupItem.rectWidth = _width;
                var gridLayoutGroup = seriesGroupItem.tfContent.GetComponent<GridLayoutGroup>();
                // Column count is the inner width integer-divided by the cell width. Example:
                // width 1000, padding 20 and 20, cell 200 gives 960 / 200 = 4 columns.
                var _itemCnt = ((int)(_width - gridLayoutGroup.padding.left - gridLayoutGroup.padding.right) / (int)gridLayoutGroup.cellSize.x);
                Debug.Log($" _width {_width - gridLayoutGroup.padding.left - gridLayoutGroup.padding.right}  cellSize {gridLayoutGroup.cellSize.x}  ");
                // Spreads the leftover width across the gaps: (960 - 4 * 200) / 3 ≈ 53.3 between
                // columns.
                var _spacing = (_width - gridLayoutGroup.padding.left - gridLayoutGroup.padding.right - gridLayoutGroup.cellSize.x * _itemCnt) / (_itemCnt - 1);
                gridLayoutGroup.constraintCount = _itemCnt;
                gridLayoutGroup.spacing = new Vector2(_spacing, gridLayoutGroup.spacing.y);
                Debug.Log($" _width {_width}  _itemCnt {_itemCnt}  _spacing {_spacing} ");
            }

            // All pool items release
            foreach (BookItem bookItem in seriesGroupItem.items)
            {
                // Returns every previous tile to the book pool before the list is cleared, so
                // tiles are not leaked between fills.
                _poolBook.Release(bookItem.gameObject);
            }
            seriesGroupItem.items.Clear();


            // If the series name contains the keyword, every book in the series is shown. The name
            // is lowercased, but the keyword is only trimmed.
            var bIsSeriesNameToLower = bIsKeyword && seriesName.Trim().ToLower().Contains(keyword.Trim());

            foreach (var bookItemDao in seriesDao.bookList)
            {
                if (!bIsSeriesNameToLower)
                {
                    if (bIsKeyword)
                    {
                        // Otherwise a book is kept if its lowercased title contains the trimmed
                        // keyword, or its trimmed ISBN equals it exactly.
                        if (!bookItemDao.title.Trim().ToLower().Contains(keyword.Trim()) && !bookItemDao.isbn.Trim().Equals(keyword.Trim()))
                        {                            
                            continue;
                        }
                    }
                }

                // A tile is taken from the pool, reparented into the row's grid and reset to zero
                // position and unit scale.
                var _bookItemObj = _poolBook.Get();
                var _bookItem = _bookItemObj.GetComponent<BookItem>();
                _bookItem.transform.SetParent(seriesGroupItem.tfContent);
                _bookItem.transform.localPosition = Vector3.zero;
                _bookItem.transform.localScale = Vector3.one;
                seriesGroupItem.items.Add(_bookItem);
                // The tile gets its own copy of the book data, made by CopySimpleBookItemDao,
                // rather than the list entry itself.
                _bookItem.daoBookData = new BookItemDao();

                _bookItem.daoBookData.CopySimpleBookItemDao(bookItemDao);

                _bookItem.gameObject.SetActive(true);

                // The cover stays hidden and marked incomplete so that the row's polling loop
                // requests it once the tile is on screen.
                _bookItem.imageLoader.gameObject.SetActive(false);
                _bookItem.imageLoader.bIsCompleteImage = false;

                _bookItem.objLock.SetActive(false);
                _bookItem.objComplete.SetActive(false);
                _bookItem.objContinue.SetActive(false);
                // The lock shows when use is 0. Complete and continue marks are considered only
                // when use is exactly 1.
                _bookItem.objLock.SetActive(bookItemDao.use == 0);
                if (_bookItem.daoBookData.use == 1)
                {
                    // A book with complete greater than 0 shows the complete mark; otherwise the
                    // continue mark shows only for status "1", "2" or "3". Example: use 1,
                    // complete 0, status "2" shows continue; status "4" shows neither.
                    _bookItem.objComplete.SetActive(bookItemDao.complete > 0);
                    if (bookItemDao.complete <= 0)
                    {
                        _bookItem.objContinue.SetActive(!string.IsNullOrEmpty(bookItemDao.status) && (bookItemDao.status.Equals("1") || bookItemDao.status.Equals("2") || bookItemDao.status.Equals("3")));
                    }
                }
                _bookItem.textBookName.text = bIsKeyword ? bookItemDao.title.ReplaceHighlightString(keyword, System.StringComparison.OrdinalIgnoreCase) : bookItemDao.title;

                // Cleared first because pooled tiles keep their old listeners.
                _bookItem.GetComponent<Button>().onClick.RemoveAllListeners();
                _bookItem.GetComponent<Button>().onClick.AddListener(() =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                    Debug.Log("book name " + bookItemDao.title);
                    // The popup receives the tile's copied data, not the list entry.
                    AppManager.Instance.selectedBookItemDao = _bookItem.daoBookData;
                    AppManager.Instance.ShowBookDetailPopup(true);
                });
            }

            #endregion
        }

        private IEnumerator CoItemSize(Transform trans)
        {
            yield return null;
            var seriesGroupItem = trans.GetComponent<SeriesGroupItem>();
            var _height = seriesGroupItem.GetComponent<RectTransform>().rect.height;
            seriesGroupItem.GetComponent<LayoutElement>().minHeight = _height;
        }
        /// <summary>
        /// Creates a row for an index. It takes a row from the pool and builds its tiles as
        /// ProvideData does, except that it does not sort the books, does not recompute the grid,
        /// and filters by title only.
        /// </summary>
        GameObject LoopScrollPrefabSource.GetObject(int index)
        {
            Debug.Log($"LoopScrollPrefabSource GetObject {index}");
            var _seriesObj = _poolSeries.Get();

            var seriesDao = seriesDaoList[index];
            string seriesName = seriesDao.name;
            Debug.Log("LoopScrollPrefabSource seriesName " + seriesName);
            

            #region LoopScrollPrefabSource
            var seriesGroupItem = _seriesObj.GetComponent<SeriesGroupItem>();

            seriesGroupItem.Idx = index;
            seriesGroupItem.seriesDao = seriesDao;
            
            // Resets the row to a fixed minimum height of 418; ReturnObject applies the same
            // value.
            seriesGroupItem.GetComponent<LayoutElement>().minHeight = 418;

            Debug.Log($"LoopScrollPrefabSource  seriesGroupItem.items {seriesGroupItem.items.Count}");
            Debug.Log($"LoopScrollPrefabSource  seriesGroupItem.seriesDao.bookList {seriesGroupItem.seriesDao.bookList.Count}");

            #endregion
            #region BookItemDao

            // All pool items release
            foreach (BookItem bookItem in seriesGroupItem.items)
            {
                // A pooled row may still hold tiles from an earlier use, so they are released
                // first.
                _poolBook.Release(bookItem.gameObject);
            }
            seriesGroupItem.items.Clear();


            var bIsSeriesNameToLower = bIsKeyword && seriesName.Trim().ToLower().Contains(keyword.Trim());

            foreach (var bookItemDao in seriesGroupItem.seriesDao.bookList)
            {
                if (!bIsSeriesNameToLower)
                {
                    if (bIsKeyword)
                    {
                        // Here a book is kept only if its lowercased title contains the keyword;
                        // ISBN is not checked.
                        if (!bookItemDao.title.Trim().ToLower().Contains(keyword.Trim()))
                        {
                            continue;
                        }
                    }
                }

                var _bookItemObj = _poolBook.Get();
                var _bookItem = _bookItemObj.GetComponent<BookItem>();
                _bookItem.transform.SetParent(seriesGroupItem.tfContent);
                _bookItem.transform.localPosition = Vector3.zero;
                _bookItem.transform.localScale = Vector3.one;
                seriesGroupItem.items.Add(_bookItem);
                _bookItem.daoBookData = new BookItemDao();

                _bookItem.daoBookData.CopySimpleBookItemDao(bookItemDao);

                _bookItem.gameObject.SetActive(true);

                _bookItem.imageLoader.gameObject.SetActive(false);
                _bookItem.imageLoader.bIsCompleteImage = false;
                _bookItem.objLock.SetActive(false);
                _bookItem.objComplete.SetActive(false);
                _bookItem.objContinue.SetActive(false);
                _bookItem.objLock.SetActive(bookItemDao.use == 0);
                if (_bookItem.daoBookData.use == 1)
                {
                    _bookItem.objComplete.SetActive(bookItemDao.complete > 0);
                    if (bookItemDao.complete <= 0)
                    {
                        _bookItem.objContinue.SetActive(!string.IsNullOrEmpty(bookItemDao.status) && (bookItemDao.status.Equals("1") || bookItemDao.status.Equals("2") || bookItemDao.status.Equals("3")));
                    }
                }
                _bookItem.textBookName.text = bIsKeyword ? bookItemDao.title.ReplaceHighlightString(keyword, System.StringComparison.OrdinalIgnoreCase) : bookItemDao.title;

                _bookItem.GetComponent<Button>().onClick.RemoveAllListeners();
                _bookItem.GetComponent<Button>().onClick.AddListener(() =>
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                    Debug.Log("book name " + bookItemDao.title);
                    AppManager.Instance.selectedBookItemDao = _bookItem.daoBookData;
                    AppManager.Instance.ShowBookDetailPopup(true);
                });
            }
            #endregion

            // Every row creation ends with a forced generation-0 collection and an asset unload.
            GC.Collect(0, GCCollectionMode.Forced);
            Resources.UnloadUnusedAssets();
            return _seriesObj;
        }

        /// <summary>
        /// Restores the default minimum height, then releases the row; the pool's release action
        /// removes it from items and deactivates it.
        /// </summary>
        void LoopScrollPrefabSource.ReturnObject(Transform trans)
        {
            Debug.Log($"LoopScrollPrefabSource ReturnObject {trans.GetComponent<SeriesGroupItem>().Idx}");
            trans.GetComponent<LayoutElement>().minHeight = 418;
            _poolSeries.Release(trans.gameObject);
        }
    }
}
