/*
 * Drives a horizontal strip of topic items under tfContent. Start collects the children as topics.
 * SetScrollPos measures widths once layout has settled and tweens the content so a chosen topic
 * lines up near the left edge. SelectItem toggles one topic on and starts an idle animation loop
 * that plays one icon at a time among topics visible on screen. Index 0 is never animated.
 */
using LorleriaText;
using LorleriaText.RoadBook;
using System.Collections;
using Lorleria.Main;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Common
{
    public class FrameTopics : MonoBehaviour
    {
        public Transform tfContent;
        public List<TopicItem> topics = new List<TopicItem>();
        public GameObject objFadeLeft, objFadeRight;
        public GameObject prefabTopicItem;
        /// <summary>
        /// Width of each topic plus spacing, rebuilt by GetItemSize and read by CoScrollPos.
        /// </summary>
        private List<float> itemWidthList = new List<float>();

        int curIndex = 1;
        List<int> _prevTopicIdxList = new List<int>();
        void Start()
        {
            topics.Clear();
            for (var i = 0; i < tfContent.childCount; i++)
            {
                topics.Add(tfContent.GetChild(i).GetComponent<TopicItem>());
            }
        }

        private float totalWidth;
        /// <summary>
        /// Sums both paddings and each item's width plus spacing. Example: padding 20 and 20,
        /// widths 100 and 150, spacing 10 gives [110, 160] and a total of 310.
        /// </summary>
        public void GetItemSize()
        {
            totalWidth = 0;
            itemWidthList.Clear();
            var _spacing = tfContent.GetComponent<HorizontalLayoutGroup>().spacing;
            var _leftPadding = tfContent.GetComponent<HorizontalLayoutGroup>().padding.left;
            var _rightPadding = tfContent.GetComponent<HorizontalLayoutGroup>().padding.right;

            totalWidth += _leftPadding;
            totalWidth += _rightPadding;
            for (var i = 0; i < topics.Count; i++)
            {
                var _width = topics[i].GetComponent<RectTransform>().rect.width;
                _width += _spacing;
                itemWidthList.Add(_width);
                totalWidth += _width;
            }
        }

        public void SetScrollPos(int _index)
        {
            StartCoroutine(CoScrollPos(_index));
            
        }
        /// <summary>
        /// Waits for the end of a frame before measuring and again before moving, so the measured
        /// widths come from a finished layout.
        /// </summary>
        IEnumerator CoScrollPos(int _index)
        {   
            yield return new WaitForEndOfFrame();
            GetItemSize();
            yield return new WaitForEndOfFrame();
            // Offset is padding.left minus 30 plus the widths before the index. Example: index 2
            // with the widths above gives 20 - 30 + 110 + 160 = 260, and the content moves to x
            // -260 over 0.1 s.
            var _moveXPos = tfContent.GetComponent<HorizontalLayoutGroup>().padding.left - 30f;
            for (var i = 0; i < _index; i++)
            {
                _moveXPos += itemWidthList[i];
            }
            tfContent.DOLocalMoveX(-_moveXPos, 0.1f);
        }

        public void SelectItem(int _index)
        {
            for (var i = 0; i < topics.Count; i++)
            {
                topics[i].SetToggleOnOff(i == _index);
            }
            PlayAnim(_index);
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Stops every topic animation from index 1 upward and clears the history.
        /// StopAllCoroutines also cancels a scroll that is still pending before the loop restarts.
        /// </summary>
        public void PlayAnim(int idx = -1)
        {
            curIndex = idx;
            for (int i = 1; i < topics.Count; i++)
            {
                topics[i].PlayAnim(false);
            }
            _prevTopicIdxList.Clear();
            StopAllCoroutines();
            StartCoroutine("CoAnimIcons", idx);
        }
        /// <summary>
        /// One round of the loop. It picks candidates that have not played yet, have an icon, and
        /// sit between 5% and 95% of the screen width. It plays one of them for 4–6 s, records it,
        /// pauses 1–2 s, then starts itself again with idx -1.
        /// </summary>
        IEnumerator CoAnimIcons(int idx = -1)
        {
            List<int> tmp = new List<int>();
            for(int i = 1;i< topics.Count;i++)
            {
                if(!_prevTopicIdxList.Contains(i)
                   && topics[i].tfIcon != null
                   && topics[i].tfIcon.position.x > Screen.width * 0.05f
                   && topics[i].tfIcon.position.x < Screen.width * 0.95f)
                {
                    tmp.Add(i);
                }
            }

            // Once every visible topic has played, the history becomes the candidate list and is
            // cleared, so the cycle starts over.
            if(tmp.Count == 0)
            {
                foreach(var item in _prevTopicIdxList)
                {
                    tmp.Add(item);
                }
                _prevTopicIdxList.Clear();
            }
           
            var _idx = idx;
            if (idx==-1)
            {
                // Advances by one, not to the next candidate; it wraps to the first candidate when
                // it reaches or passes the last. Example: candidates [2, 3, 5] and curIndex 4
                // gives 5, which is at least 5, so it wraps to 2.
                curIndex++;
                if (tmp.Count !=0 )
                {
                    var _last = tmp.Count-1;
                    if (curIndex >= tmp[_last])
                    {
                        curIndex = tmp[0];
                    }
                }
                _idx = curIndex;
            }
            
            // Any index outside 1 to the last topic falls back to 1.
            if(_idx < 1 || _idx >= topics.Count)
            {
                _idx = 1;
            }
            topics[_idx].PlayAnim(true);

            yield return new WaitForSeconds(Random.Range(4f, 6f));

            _prevTopicIdxList.Add(_idx);
            for (int i = 1; i < topics.Count; i++)
            {
                topics[i].PlayAnim(false);
            }

            yield return new WaitForSeconds(Random.Range(1f, 2f));
            StartCoroutine(CoAnimIcons());
        }
    }
}
