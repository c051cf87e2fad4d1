/*
 * Feeds a LoopScrollRect with recycled book cells. Start builds an object pool and registers this
 * component as both prefab and data source. The scroll view then calls GetObject for cells,
 * ProvideData to fill them from curBooks, and ReturnObject to hand them back. Each filled cell's
 * cover button opens the book detail popup, and its like button toggles the like and sends it
 * through CourseScript.
 */
using System.Collections.Generic;
using Lorleria.Http;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;
using DUI;

namespace Lorleria.Course
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(LoopScrollRect))]
    public sealed class FrameCourseList : MonoBehaviour, LoopScrollPrefabSource, LoopScrollDataSource
    {
        [SerializeField] GameObject _prefab;
        public List<BookItemDao> curBooks;
        public LoopScrollRect scrollRect;

        ObjectPool<GameObject> _pool;
        void Start()
        {
            // The pool instantiates _prefab for new cells, activates a cell on Get, and on Release
            // parents it back under this object and hides it.
            _pool = new ObjectPool<GameObject>(() =>
            {
                return Instantiate(_prefab);
            },
            o => o.SetActive(true),
            o =>
            {
                o.transform.SetParent(transform);
                o.SetActive(false);
            });

            scrollRect = GetComponent<LoopScrollRect>();
            scrollRect.prefabSource = this;
            scrollRect.dataSource = this;
        }

        /// <summary>
        /// index must be valid for curBooks; a cell may be reused for a different book each time it
        /// scrolls into view.
        /// </summary>
        void LoopScrollDataSource.ProvideData(Transform trans, int index)
        {
            BookItem _bookItem = trans.GetComponent<BookItem>();
            _bookItem.objContainer.SetActive(true);

            _bookItem.daoBookData = curBooks[index];
            _bookItem.SetBookData(_bookItem.daoBookData);
            // The container image shows when the book is current; for a book that is not current,
            // tempSelected decides instead.
            _bookItem.objContainer.GetComponent<Image>().enabled =  _bookItem.daoBookData.current == 1;

            if(_bookItem.daoBookData.current != 1) {
                _bookItem.objContainer.GetComponent<Image>().enabled = _bookItem.daoBookData.tempSelected == 1;
            }

            // Listeners are removed before adding because cells are recycled; otherwise one click
            // would also run the handlers of books the cell showed before.
            _bookItem.imageLoader.GetComponent<Button>().onClick.RemoveAllListeners();
            _bookItem.imageLoader.GetComponent<Button>().onClick.AddListener(() => {
                AppManager.Instance.PlayEffect("sound_common_button_default_in");
                AppManager.Instance.selectedBookItemDao = _bookItem.daoBookData;
                AppManager.Instance.ShowBookDetailPopup(true);
            });

            // The like button appears only for completed books (complete == 1).
            _bookItem.objBtnLike.SetActive(_bookItem.daoBookData.complete == 1);
            if(_bookItem.objBtnLike.activeSelf == true) {
                // The icon uses the first color when liked and the second otherwise.
                _bookItem.objBtnLike.transform.GetChild(0).GetComponent<Image>().color =
                    _bookItem.daoBookData.like == 1 ? Extention.hexToColor("#EA1D24") : Extention.hexToColor("EBEBEB");

                _bookItem.objBtnLike.GetComponent<Button>().onClick.RemoveAllListeners();
                if(_bookItem.daoBookData.complete > 0) {
                    _bookItem.objBtnLike.GetComponent<Button>().onClick.RemoveAllListeners();
                    _bookItem.objBtnLike.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in");
                        // The like flag is flipped locally before the request, and the new value
                        // is sent together with the cell; the CourseScript must sit on the first
                        // child of the BookCourse view.
                        _bookItem.daoBookData.like = _bookItem.daoBookData.like == 1 ? 0 : 1;
                        AppManager.Instance.GetUIView(eScreenType.BookCourse).transform.GetChild(0).GetComponent<CourseScript>()
                        .RequestBookLike(_bookItem.daoBookData.idx, _bookItem.daoBookData.like, _bookItem);
                    });
                }
            }
        }

        GameObject LoopScrollPrefabSource.GetObject(int index)
        {
            return _pool.Get();
        }

        void LoopScrollPrefabSource.ReturnObject(Transform trans)
        {
            _pool.Release(trans.gameObject);
        }
    }

}
