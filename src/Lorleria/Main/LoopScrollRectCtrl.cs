/*
 * Feeds a LoopScrollRect with pooled BookItem cells built from prefabItem and filled from
 * bookList. Start creates the pool, registers this component as prefab and data source, and then
 * sets bInit. SetData waits for that flag before setting the count and refilling, so it can be
 * called before Start runs. Clicking a cell passes its list entry to onChangeItem, which is
 * cleared on disable.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Lorleria.Http;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;
using DUI;
using System;
using TMPro;

namespace Lorleria.Main
{
    public class LoopScrollRectCtrl : MonoBehaviour, LoopScrollPrefabSource, LoopScrollDataSource {
        [Header("[ Scroll Rect ]")]
        public GameObject itemContainer;
        public GameObject prefabItem;

        public List<BookItemDao> bookList;
        public LoopScrollRect scrollRect;

        ObjectPool<GameObject> _poolItem;
        public Action<BookItemDao> onChangeItem;
        bool bInit = false;
        void Start() {
            Debug.Log(string.Format("FrameDiagramShowList Awake {0}", bInit));
            // Release calls ClearPoolItem, moves the cell back under this object and hides it; Get
            // only shows it.
            _poolItem = new ObjectPool<GameObject>(
                () => {
                    Debug.Log(string.Format("_poolBook Instantiate {0}", _poolItem.CountAll));
                    return Instantiate(prefabItem);
                },
                o => {
                    o.SetActive(true);
                },
                o => {
                    o.GetComponent<BookItem>().ClearPoolItem();
                    o.transform.SetParent(transform);
                    o.SetActive(false);

                }
            );

            scrollRect.prefabSource = this;
            scrollRect.dataSource = this;
            bInit = true;
            Debug.Log(string.Format("FrameDiagramShowList Aftter Awake {0}", bInit));
        }

        public async UniTask SetData(List<BookItemDao> _bookList, Action _onComplete = null) {
            Debug.Log(string.Format("LoopScrollRectCtrl SetData {0}", _bookList.Count));
            // Stores the caller's list itself, so later changes to that list are seen by
            // ProvideData.
            bookList = _bookList;

            // Waits until Start has built the pool and registered the sources.
            await UniTask.WaitUntil(() => bInit == true);
            scrollRect.totalCount = bookList.Count;
            scrollRect.RefillCells();
            _onComplete?.Invoke();
        }

        public GameObject GetObject(int idx) => _poolItem.Get();

        public void ReturnObject(Transform trans)
        {
            _poolItem.Release(trans.gameObject);
        }

        public void ProvideData(Transform transform, int idx)
        {
            BookItemDao _bookData = bookList[idx];

            BookItem _item = transform.GetComponent<BookItem>();
            // Reparents the cell into itemContainer and resets its local position and scale before
            // filling it.
            _item.transform.SetParent(itemContainer.transform);
            _item.transform.localPosition = Vector3.zero;
            _item.transform.localScale = Vector3.one;
            // The cell gets a new BookItemDao filled by CopySimpleBookItemDao, while the click
            // handler passes the original list entry.
            _item.daoBookData = new Lorleria.Http.BookItemDao().CopySimpleBookItemDao(_bookData);

            _item.imageLoader.gameObject.SetActive(true);
            _item.textBookName.transform.parent.gameObject.SetActive(true);

            _item.imageLoader.GetCoverImg(_item.daoBookData.cover);
            _item.textBookName.text = _item.daoBookData.title;

            // The lock shows when use is 0; the complete mark is set only when use is 1 and is
            // left unchanged otherwise.
            _item.objLock.SetActive(_item.daoBookData.use == 0);
            if(_item.daoBookData.use == 1) {
                _item.objComplete.SetActive(_item.daoBookData.complete > 0);
            }
            // Removed first because cells are recycled, so a click fires only for the book the
            // cell now shows.
            _item.GetComponent<Button>().onClick.RemoveAllListeners();
            _item.GetComponent<Button>().onClick.AddListener(() => {
                onChangeItem?.Invoke(_bookData);
            });
        }

        private void OnDisable() {
            // Subscribers must register again after the object is re-enabled.
            if(onChangeItem != null) {
                onChangeItem = null;
            }
        }

        public void ScrollToFocusedItem(int focusedItemIndex)
        {
            int totalItems = scrollRect.totalCount;
            // Divides the index by the total count; for example, item 5 of 20 gives 0.25.
            float normalizedPosition = (float)focusedItemIndex / totalItems;
            scrollRect.verticalNormalizedPosition = normalizedPosition;
        }

    }
}
