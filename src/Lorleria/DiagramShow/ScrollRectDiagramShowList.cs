/*
 * Shows a list of DiagramDao entries in a LoopScrollRect with pooled rows, where a click leaves a
 * single entry marked selected. Start creates the pool and registers this component as prefab and
 * data source. SetData waits for Start, then sets the row count and refills. A click clears every
 * entry's flag and every visible row's highlight before marking the clicked one, stores its index
 * and raises OnSelectedIndex. ScrollToFocusedItem moves the view toward a given row, assuming a
 * fixed row height.
 */
using Cysharp.Threading.Tasks;
using Lorleria.Http;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;

namespace Lorleria.DiagramShow
{
    [DisallowMultipleComponent] // 한 개의 게임오브젝트에 여러 스크립트를 부착하는 것을 방지
    [RequireComponent(typeof(LoopScrollRect))]
    public class ScrollRectDiagramShowList : MonoBehaviour, LoopScrollPrefabSource, LoopScrollDataSource
    {
        [Header("[ Scroll Rect ]")]
        public GameObject itemContainer;
        public GameObject prefabItem;

        public List<DiagramDao> diagramList;

        public LoopScrollRect scrollRect;

        private ObjectPool<GameObject> _poolItem;

        /// <summary>
        /// Index of the last clicked row; stays 0 until a click sets it.
        /// </summary>
        public int selecetedIndex = 0;
        public Action<int> OnSelectedIndex;

        private void Start()
        {
            Debug.Log("FrameDiagramShowList Awake ");

            // The initial pool capacity is 35, and released rows are reset through ClearPoolItem
            // and parked inactive under this object.
            _poolItem = new ObjectPool<GameObject>(() =>
            {
                Debug.Log(string.Format("_poolBook Instantiate {0}", _poolItem.CountAll));
                return Instantiate(prefabItem);
            },
            o => {
                o.SetActive(true);
            },
            o => {
                o.GetComponent<DiagramShowItem>().ClearPoolItem();
                o.transform.SetParent(transform);
                o.SetActive(false);
            }, null, true, 35);


            scrollRect.prefabSource = this;
            scrollRect.dataSource = this;

            bInit = true;
        }

        public async UniTask SetData(List<Http.DiagramDao> _diagramList, Action _onComplete = null)
        {
            diagramList = _diagramList;

            // Holds off the row count and refill until Start has built the pool and registered
            // this component.
            await UniTask.WaitUntil(() => bInit);

            scrollRect.totalCount = diagramList.Count;

            scrollRect.RefillCells();

            _onComplete?.Invoke();
        }

        #region common
        private bool bInit = false;

        public GameObject GetObject(int idx)
        {
            return _poolItem.Get();
        }

        public void ReturnObject(Transform trans)
        {
            _poolItem.Release(trans.gameObject);
        }

        public void ProvideData(Transform transform, int idx)
        {
            // The click handler uses this copy as the row's index, both for selecetedIndex and for
            // OnSelectedIndex.
            int curIndex = idx;
            DiagramDao diagramDao = diagramList[idx];
            DiagramShowItem _bookItem = transform.GetComponent<DiagramShowItem>();
            _bookItem.transform.SetParent(itemContainer.transform);
            _bookItem.transform.localPosition = Vector3.zero;
            _bookItem.transform.localScale = Vector3.one;

            _bookItem.SetData(diagramDao);


            // Only the background shows selection in this list; it is restored from the entry's
            // flag because the row may be reused.
            _bookItem.objSelectBg.SetActive(diagramDao.bIsSelected);

            _bookItem.GetComponent<Button>().onClick.RemoveAllListeners();
            _bookItem.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Flags are cleared across the whole list, offscreen rows included, but highlights
                // only on rows currently under itemContainer; rows that scroll back in take their
                // highlight from the flag in ProvideData.
                foreach (DiagramDao d in diagramList)
                {
                    d.bIsSelected = false;
                }
                for (int i = 0; i < itemContainer.transform.childCount; i++)
                {
                    itemContainer.transform.GetChild(i).GetComponent<DiagramShowItem>().objSelectBg.SetActive(false);
                }

                diagramDao.bIsSelected = true;
                _bookItem.objSelectBg.SetActive(diagramDao.bIsSelected);

                AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
                selecetedIndex = curIndex;
                OnSelectedIndex?.Invoke(curIndex);
            });


        }
        #endregion

        public void ScrollToFocusedItem(int focusedItemIndex)
        {
            // Each row is taken as 89 units tall. Example: 20 rows give 1780 in total, a 600-high
            // viewport leaves 1180 to scroll, and index 5 maps to 445 / 1180 ≈ 0.38.
            float _itemHeight = 89f;
            float total_content_height = _itemHeight * scrollRect.totalCount;
            float visible_content_height = scrollRect.GetComponent<RectTransform>().rect.height;
            float height_to_move = total_content_height - visible_content_height;

            float new_pos_y = focusedItemIndex * _itemHeight / height_to_move;

            // Clamps the result to 0..1; when the content is shorter than the viewport,
            // height_to_move is negative and any positive index clamps to 0.
            scrollRect.verticalNormalizedPosition = new_pos_y < 0 ? 0 : (new_pos_y > 1 ? 1 : new_pos_y);
        }
    }

}
