/*
 * Drives a LoopScrollRect whose pooled rows can show either a topic heading or a book, depending
 * on each DiagramDao's bIsTopicType. Start builds the pool and registers this component as prefab
 * and data source. SetData waits for Start before it sets the row count and refills. In
 * ProvideData each row shows one of its two child views and fills it from the entry, and that
 * child's button toggles the entry's selection.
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
    public class LoopScrollRectTopicCtrl : MonoBehaviour, LoopScrollPrefabSource, LoopScrollDataSource
    {
        [Header("[ Scroll Rect ]")]
        public GameObject itemContainer;
        public GameObject prefabItem;

        public List<DiagramDao> diagramList;
        
        public LoopScrollRect scrollRect;

        private ObjectPool<GameObject> _poolItem;

        public Action<DiagramDao> onChangeItem;

        private void Start()
        {
            Debug.Log(string.Format("FrameDiagramShowList Awake {0}", bInit));

            // Released rows are reset through DiagramShowTopicItem.ClearPoolItem and kept inactive
            // under this object; the double-release check is on and the initial capacity is 10.
            _poolItem = new ObjectPool<GameObject>(() =>
            {
                Debug.Log(string.Format("_poolBook Instantiate {0}", _poolItem.CountAll));
                return Instantiate(prefabItem);
            },
            o => {
                o.SetActive(true);
            },
            o => {
                o.GetComponent<DiagramShowTopicItem>().ClearPoolItem();
                o.transform.SetParent(transform);
                o.SetActive(false);
            }, null, true, 10);


            scrollRect.prefabSource = this;
            scrollRect.dataSource = this;

            bInit = true;
            Debug.Log(string.Format("FrameDiagramShowList Aftter Awake {0}", bInit));
        }

        public async UniTask SetData(List<Http.DiagramDao> _diagramList, Action _onComplete = null)
        {
            Debug.Log(string.Format("LoopScrollRectCtrl SetData {0}", _diagramList.Count));
            diagramList = _diagramList;

            // Waits until Start has created the pool and registered this component, so RefillCells
            // has rows to request.
            await UniTask.WaitUntil(() => bInit);

            scrollRect.totalCount = diagramList.Count;

            scrollRect.RefillCells();

            _onComplete?.Invoke();
        }


        #region common
        /// <summary>
        /// Becomes true only at the end of Start.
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

        public void ProvideData(Transform transform, int idx)
        {
            DiagramDao diagramDao = diagramList[idx];
            DiagramShowTopicItem _bookItem = transform.GetComponent<DiagramShowTopicItem>();
            _bookItem.transform.SetParent(itemContainer.transform);
            _bookItem.transform.localPosition = Vector3.zero;
            _bookItem.transform.localScale = Vector3.one;
            // Item is the DiagramShowItem on whichever child matches the entry type; both its data
            // and its click handler are set on that child.
            DiagramShowItem Item = null;
            if (diagramDao.bIsTopicType) Item = _bookItem.objTopicName.GetComponent<DiagramShowItem>();
            else Item = _bookItem.objBook.GetComponent<DiagramShowItem>();

            // Only the matching child is shown and clickable, because a pooled row may last have
            // shown the other type.
            _bookItem.objTopicName.SetActive(diagramDao.bIsTopicType);
            _bookItem.objTopicName.GetComponent<Button>().interactable = diagramDao.bIsTopicType;
            _bookItem.objBook.SetActive(!diagramDao.bIsTopicType);
            _bookItem.objBook.GetComponent<Button>().interactable = !diagramDao.bIsTopicType;

            if (diagramDao.bIsTopicType)
            {
                Item.SetDataTopicName(diagramDao);
            }
            else
            {
                Item.SetDataTopicBook(diagramDao);
            }

            Item.objSelectBg.SetActive(diagramDao.bIsSelected);
            Item.objToggleOn.SetActive(diagramDao.bIsSelected);

            // Clears listeners left from earlier uses of this pooled row before binding the
            // current entry.
            Item.GetComponent<Button>().onClick.RemoveAllListeners();
            Item.GetComponent<Button>().onClick.AddListener(() =>
            {
                // Selection toggles for topic and book entries alike, and no count cap is checked
                // here.
                diagramDao.bIsSelected = !diagramDao.bIsSelected;

                diagramDao.onChangeItem?.Invoke(diagramDao);

                AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
                Debug.Log("OnChangeItem?.Invoke" + diagramDao.bookName);
                onChangeItem?.Invoke(diagramDao);
            });

        }


        #endregion

    }

}
