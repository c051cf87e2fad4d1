/*
 * Feeds a LoopScrollRect with pooled word rows. Start builds a GameObject pool and registers this
 * component as the scroll rect's prefab source and data source. The scroll rect then takes rows
 * from the pool, fills them by index from wordList and releases them back to the pool when they
 * scroll out. Tapping a row flips the word's bIsCheck, plays a sound, updates the highlight and
 * passes the word to onChangeSelectItme.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.UI;

namespace Lorleria.Vocabulary
{
    [RequireComponent(typeof(LoopScrollRect))]
    public class FrameWordList : MonoBehaviour, LoopScrollPrefabSource, LoopScrollDataSource
    {
        [HideInInspector]public List<Http.BookWordDao> wordList;
        [HideInInspector]public LoopScrollRect scrollRect;

        [SerializeField] private GameObject _prefab;
        private ObjectPool<GameObject> _pool;
        public Action<Http.BookWordDao> onChangeSelectItme;

        void Start()
        {
            // Collection check is on, with a default capacity of 10 and a maximum of 10000; a
            // released row is reparented under this object and deactivated, and a row taken from
            // the pool is reactivated.
            _pool = new ObjectPool<GameObject>(() =>
            {
                return Instantiate(_prefab);
            },
            o =>
            {
                o.SetActive(true);
            },
            o =>
            {
                o.transform.SetParent(this.transform);
                o.SetActive(false);
            }, null, true, 10, 10000);


            scrollRect = GetComponent<LoopScrollRect>();
            scrollRect.prefabSource = this;
            scrollRect.dataSource = this;
        }

        void LoopScrollDataSource.ProvideData(Transform trans, int index)
        {
            var data = wordList[index];
            var item = trans.GetComponent<WordItem>();
            item.SetData(data);

            // Rows are reused for different indices, so the old listener must be removed, or one
            // tap would also toggle words bound earlier.
            item.btnSelect.onClick.RemoveAllListeners();
            item.btnSelect.onClick.AddListener(() =>
            {
                // The check state lives on the data object, so it survives the row being recycled.
                data.bIsCheck = !data.bIsCheck;
                AppManager.Instance.PlayEffect(data.bIsCheck ? "sound_common_button_default_in" : "sound_common_button_default_close", 0.5f);

                item.goSelectOnImage.SetActive(data.bIsCheck);
                item.goBgSelectedItem.SetActive(data.bIsCheck);

                if (onChangeSelectItme != null)
                {
                    onChangeSelectItme(data);
                }
            });

            item.goSelectOnImage.SetActive(data.bIsCheck);
            item.goBgSelectedItem.SetActive(data.bIsCheck);
        }

        GameObject LoopScrollPrefabSource.GetObject(int index)
        {
            return _pool.Get();
        }

        void LoopScrollPrefabSource.ReturnObject(Transform trans)
        {
            // Highlights are cleared before release so a reused row shows no stale selection
            // before ProvideData sets it.
            trans.GetComponent<WordItem>().goSelectOnImage.SetActive(false);
            trans.GetComponent<WordItem>().goBgSelectedItem.SetActive(false);
            _pool.Release(trans.gameObject);
        }
    }
}
