/*
 * Shows a set of topics as a grid of TopicItem buttons and keeps one on-screen icon animating at a
 * time. Awake gathers the TopicItem children already under tfContent; SetData grows that pool from
 * the prefab, fills one item per topic in name order, recalculates the grid with RefleshGridLayout
 * and restarts CoAnimIcons. CoAnimIcons rotates through items using _prevTopicIdxList, which
 * survives restarts, so recently animated icons are skipped until every candidate has had a turn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lorleria.Http;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Main
{
    /// <summary>
    /// <other-texts> 주제어 프레임
    /// </summary>
    public class FrameOtherBooks : MonoBehaviour
    {
        public Transform tfContent;
        public GameObject prefabTopicItem;
        public List<TopicItem> topics = new List<TopicItem>();
        public List<GameObject> topicIcon = new List<GameObject>();
        public GameObject objFadeLeft, objFadeRight;

        List<int> _prevTopicIdxList = new List<int>();
        private void Awake()
        {
            // set topic item nums
            topics.Clear();
            for (int i = 0; i < tfContent.childCount; i++)
            {
                if (tfContent.GetChild(i).GetComponent<TopicItem>() != null)
                {
                    topics.Add(tfContent.GetChild(i).GetComponent<TopicItem>());
                }
            }
        }
        public void RefleshGridLayout()
        {
            RectTransform parentTransform = tfContent.parent.GetComponent<RectTransform>();
            GridLayoutGroup gridLayoutGroup = tfContent.GetComponent<GridLayoutGroup>();

            // Rows are the whole cells that fit the parent height after top padding, by integer
            // division: height 400, padding 20, cell 92 and spacing 8 give 380 / 100 = 3.
            float _width = parentTransform.rect.width - gridLayoutGroup.padding.left - gridLayoutGroup.padding.right;
            float _height = parentTransform.rect.height - gridLayoutGroup.padding.top;
            float _offsetY = gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y;
            int _lineItemCnt = (int)_height / (int)_offsetY;
            // With room for at most one row, everything goes in a single row of fixed 228×92 cells
            // and the column math is skipped.
            if (_lineItemCnt <= 1)
            {
                gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                gridLayoutGroup.constraintCount = _lineItemCnt == 0 ? 1 : _lineItemCnt;
                
                // 지역명(8)인 98 이고, 도서명(5)인 82 + 10, 일단 도서명 10글자까지 지원가능하게
                // 6/16 도서명 11글자 지원 가능하게
                gridLayoutGroup.cellSize = new Vector2(228, 92);
                return;
            }

            int _activeCnt = topics.Where(t => t.gameObject.activeSelf).Count();
            // Columns are active items over rows, rounded up: 7 items over 3 rows give 3. If that
            // grid has spare cells (9 > 7), columns are fixed and items pack from the top left; a
            // full grid (6 items, 2 columns) fixes rows and centres them.
            int _columnCnt = Mathf.Max(1, (_activeCnt + _lineItemCnt - 1) / _lineItemCnt);
            if (_lineItemCnt * _columnCnt > _activeCnt)
            {
                gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
                gridLayoutGroup.constraintCount = _columnCnt;
                gridLayoutGroup.childAlignment = TextAnchor.UpperLeft;
            }
            else
            {
                gridLayoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
                gridLayoutGroup.constraintCount = _lineItemCnt == 0 ? 1 : _lineItemCnt;
                gridLayoutGroup.childAlignment = TextAnchor.MiddleCenter;
            }
            // Cell width shares the padded parent width between columns after the gaps: width 680,
            // 3 columns, spacing 20 gives (680 - 40) / 3 ≈ 213.3.
            float _offsetX = gridLayoutGroup.spacing.x * (_columnCnt - 1);
            float itemWidth = (_width - _offsetX) / _columnCnt;
            Debug.Log(string.Format("_lineItemCnt {0} _width-_offset {1} itemWidth {2}", _columnCnt, _width - _offsetX, itemWidth));
            
            // 지역명(8)인 98 이고, 도서명(5)인 82 +10 , 일단
            // 6/16 도서명 11글자 지원 가능하게
            gridLayoutGroup.cellSize = new Vector2(itemWidth, 92);
        }

        public void SetData(List<TopicDao> _otherBooks)
        {
            int _topicCnt = _otherBooks.Count;
            // This only adds items; surplus ones stay hidden by the loop below.
            if (topics.Count < _topicCnt)
            {
                int _val = _topicCnt - topics.Count;
                for (int i = 0; i < _val; i++)
                {
                    GameObject obj = Instantiate(prefabTopicItem, tfContent, false);
                    topics.Add(obj.GetComponent<TopicItem>());
                }
            }

            foreach (var t in topics)
            {
                t.gameObject.SetActive(false);
            }

            int _topicIdx = 0;
            // Sorting yields a new list, so the caller's list keeps its order; an empty list
            // leaves every item hidden.
            _otherBooks = _otherBooks.OrderBy(topic => topic.name).ToList();
            foreach (var book in _otherBooks)
            {
                TopicItem topic = topics[_topicIdx];
                topic.gameObject.SetActive(true);
                topic.SetTopicName(book.name, 1);
                // A fresh local per iteration, so each click closure keeps its own 1-based
                // position in the sorted list, which is what ClickSearch receives; old listeners
                // are removed first because items are reused.
                int _idx = _topicIdx + 1;
                topic.GetComponent<Button>().onClick.RemoveAllListeners();
                topic.GetComponent<Button>().onClick.AddListener(() => {
                    AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickSearch(_idx);
                });
                _topicIdx++;
            }
            RefleshGridLayout();
            StopAllCoroutines();
            StartCoroutine(CoAnimIcons());
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        IEnumerator CoAnimIcons()
        {
            var _activeIdx = new List<int>();
            for (var i = 0; i < topics.Count; i++)
            {
                var _topic = topics[i];
                    
                // Candidates must have an icon, not be in this round's history, and sit
                // horizontally inside the middle 90% of the screen.
                if(_prevTopicIdxList.Contains(i) || _topic.tfIcon == null) continue;

                if (_topic.tfIcon.position.x > Screen.width * 0.05f && _topic.tfIcon.position.x < Screen.width * 0.95f)
                {
                    _activeIdx.Add(i);
                }
            }

            // When every candidate has had a turn, the history becomes the candidate list and a
            // new round starts; if there is still none, item 0 is used and PlayAnim ignores it
            // when it has no icon.
            if(_activeIdx.Count == 0)
            {
                foreach (var _prevIdx in _prevTopicIdxList)
                {
                    _activeIdx.Add(_prevIdx);
                }
                _prevTopicIdxList.Clear();
            }

            var _idx = _activeIdx.Count == 0 ? 0 : _activeIdx[UnityEngine.Random.Range(0, _activeIdx.Count)];
            topics[_idx].PlayAnim(true);
            
            yield return new WaitForSeconds(UnityEngine.Random.Range(4f, 6f));
            _prevTopicIdxList.Add(_idx);
            foreach (var t in topics)
            {
                t.PlayAnim(false);
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(1f, 2f));
            // Each pass starts the next one rather than looping, so the chain ends only through
            // StopAllCoroutines in SetData or OnDisable.
            StartCoroutine(CoAnimIcons());
        }
    }
}
