/*
 * Feeds a LoopScrollRect with pooled rows for a list of DiagramDao entries and lets the user
 * toggle each entry's selection up to a fixed cap. Start builds the pool and registers this
 * component as the scroll rect's prefab and data source. SetData waits for Start before it sets
 * the row count and refills. The scroll rect then calls GetObject, ProvideData and ReturnObject as
 * rows enter and leave view, and each accepted click is reported through onChangeItem.
 */
using Cysharp.Threading.Tasks;
using Lorleria.Http;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;


namespace Lorleria.DiagramShow.DiagramListEdit
{
    [DisallowMultipleComponent] // 한 개의 게임오브젝트에 여러 스크립트를 부착하는 것을 방지
    [RequireComponent(typeof(LoopScrollRect))]
    public class LoopScrollRectCtrl : MonoBehaviour, LoopScrollPrefabSource, LoopScrollDataSource
    {
        [Header("[ Scroll Rect ]")]
        public GameObject itemContainer;
        public GameObject prefabItem;

        public List<DiagramDao> diagramList;
        
        public LoopScrollRect scrollRect;

        /// <summary>
        /// Rows released here are deactivated and kept under this transform until the scroll rect
        /// asks for one again.
        /// </summary>
        private ObjectPool<GameObject> _poolItem;

        /// <summary>
        /// Raised after each accepted selection toggle; OnDisable clears it, so listeners must
        /// subscribe again after the component is re-enabled.
        /// </summary>
        public Action<DiagramDao> onChangeItem;

        private void Start()
        {
            Debug.Log(string.Format("FrameDiagramShowList Awake {0}", bInit));

            // The release action resets the row through ClearPoolItem and parks it inactive under
            // this object; the last two arguments turn on the pool's double-release check and set
            // its initial capacity to 10.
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
            }, null, true, 10);


            scrollRect.prefabSource = this;
            scrollRect.dataSource = this;

            bInit = true;
            Debug.Log(string.Format("FrameDiagramShowList Aftter Awake {0}", bInit));
        }

        public async UniTask SetData(List<Http.DiagramDao> _diagramList , Action _onComplete = null)
        {
            Debug.Log(string.Format("LoopScrollRectCtrl SetData {0}", _diagramList.Count));
            diagramList = _diagramList;

            // Start may not have run when a caller sets data, and RefillCells needs the pool and
            // source registration to exist before it asks for rows.
            await UniTask.WaitUntil(() => bInit);

            scrollRect.totalCount = diagramList.Count;

            scrollRect.RefillCells();

            _onComplete?.Invoke();
        }


        #region common
        /// <summary>
        /// Set at the end of Start; SetData waits on it.
        /// </summary>
        private bool bInit = false;

        public GameObject GetObject(int idx)
        {
            return _poolItem.Get();
        }

        public void ReturnObject(Transform trans)
        {
            _poolItem.Release(trans.gameObject);
        }

        /// <summary>
        /// A pooled row may still show a previous entry's state, so its parent, position, scale,
        /// content and both selection visuals are all reset from the DiagramDao here.
        /// </summary>
        public void ProvideData(Transform transform, int idx)
        {
            DiagramDao diagramDao = diagramList[idx];
            DiagramShowItem _bookItem = transform.GetComponent<DiagramShowItem>();
            _bookItem.transform.SetParent(itemContainer.transform);
            _bookItem.transform.localPosition = Vector3.zero;
            _bookItem.transform.localScale = Vector3.one;

            _bookItem.SetData(diagramDao);


            _bookItem.objSelectBg.SetActive(diagramDao.bIsSelected);
            _bookItem.objToggleOn.SetActive(diagramDao.bIsSelected);

            // Removing old listeners first keeps a reused row from firing handlers bound to
            // entries it showed earlier.
            _bookItem.GetComponent<Button>().onClick.RemoveAllListeners();
            _bookItem.GetComponent<Button>().onClick.AddListener(() =>
            {
                diagramDao.bIsSelected = !diagramDao.bIsSelected;

                // The toggle is already applied and topic-type entries are not counted; with a cap
                // of 5 and four selected, selecting a fifth gives 5 and is kept, while a sixth
                // gives 6 and is reverted with an error sound and a toast.
                int curBookCnt = GetEnableBookCount();

                Debug.Log("curBookCnt : " + curBookCnt.ToString());

                if (curBookCnt > Constants.maxCntDiagramShowListEdit)
                {
                    diagramDao.bIsSelected = false;
                    AppManager.Instance.PlayEffect("sound_common_sfx_error", 0.5f);

                    AppManager.Instance.ShowToastDiagramShow(LocalizeData.GetFormatString("text_check_bookcnt_02", Constants.maxCntDiagramShowListEdit));
                    return;
                }

                // The entry's own callback runs before the row visuals update and before this
                // component's onChangeItem.
                diagramDao.onChangeItem?.Invoke(diagramDao);

                _bookItem.objSelectBg.SetActive(diagramDao.bIsSelected);
                _bookItem.objToggleOn.SetActive(diagramDao.bIsSelected);

                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

                onChangeItem?.Invoke(diagramDao);
            });

        }

        private void OnDisable()
        {
            if (onChangeItem != null)
            {
                onChangeItem = null;
            }
        }


        
        #endregion


        public void ScrollToFocusedItem(int focusedItemIndex)
        {
            int totalCount = scrollRect.totalCount;
            // The index becomes a fraction of the row count, e.g. index 25 of 100 rows gives 0.25.
            float new_pos_y = (float)focusedItemIndex / (float)totalCount;
            scrollRect.verticalNormalizedPosition = new_pos_y;
        }

        /// <summary>
        /// Counts the selected entries in diagramList, skipping topic-type entries; this count is
        /// the one checked against the cap.
        /// </summary>
        public int GetEnableBookCount()
        {
            int iResult = 0;

            foreach (DiagramDao d in diagramList)
            {
                if (d.bIsTopicType) continue;
                if (d.bIsSelected) iResult++;
            }

            return iResult;
        }
    }

}
