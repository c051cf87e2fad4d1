/*
 * Lays out a series' books in sets of four inside tfContent. Start gathers the BookItem of every
 * grandchild of tfContent. InitUIControl shows enough sets for a given count, creates missing sets
 * from prefabBookItem and resets the scroll view. When naviBar is assigned, its points jump to a
 * set on click, and scrolling updates the marked point; both work in equal fractions of the
 * normalized horizontal position.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Lorleria.Main
{
    public class FrameSeries : MonoBehaviour
    {
        public TextMeshProUGUI textName;
        public TextMeshProUGUI textTotalCnt;
        public TextMeshProUGUI textCompleteCnt;
        public GameObject prefabBookItem;
        public Transform tfContent;
        public List<BookItem> books = new List<BookItem>();
        public ScrollRect scrollRect;
        public UINumberofStepsViewer naviBar;

        public LoopScrollRectCtrl scrollRectCtrl;

        void Start()
        {
            // Items assigned in the inspector are hidden before the list is rebuilt from the
            // hierarchy.
            foreach(BookItem curItem in books) {
                curItem.gameObject.SetActive(false);
            }

            books.Clear();
            for(int i = 0; i < tfContent.childCount; i++) {
                for(int j = 0; j < tfContent.GetChild(i).childCount; j++) {
                    books.Add(tfContent.GetChild(i).GetChild(j).GetComponent<BookItem>());
                }
            }
            
        }

        public void InitUIControl(int _bookListTotalCnt) {
            const int _bookPerSet = 4;  //한 셋트당 보여질 북개수.

            //필요한 데이터 리셋.
            for(int i = 0; i < tfContent.childCount; i++) {
                tfContent.GetChild(i).gameObject.SetActive(false);
            }

            //필요한 셋트 수 계산.
            int _totalSetItem = _bookListTotalCnt / _bookPerSet;
            // Rounds up: 10 books give 2 full sets plus a remainder of 2, so 3 sets.
            if(_bookListTotalCnt % _bookPerSet != 0) _totalSetItem++;

            //현재 셋트 보다 많다면 추가 해야함..
            if(tfContent.childCount < _totalSetItem) {
                // Only the missing sets are created and existing ones are reused; the new sets'
                // books are appended to books without clearing it.
                int _createCnt = _totalSetItem - tfContent.childCount;
                for(int i = 0; i < _createCnt; i++) {
                    GameObject objGo = Instantiate(prefabBookItem, tfContent, false);
                    objGo.transform.localPosition = Vector3.zero;
                    objGo.transform.localScale = Vector3.one;
                    //북데이터 다시 가져오기.
                    for(int j = 0; j < objGo.transform.childCount; j++) {
                        books.Add(objGo.transform.GetChild(j).GetComponent<BookItem>());
                    }
                }              
            }

            //필요한 셋트 만큼만 보이게 하기..
            for(int i = 0; i < _totalSetItem; i++) {
                // New sets are added after the existing children, so the first _totalSetItem
                // children include them.
                tfContent.GetChild(i).gameObject.SetActive(true);
            }

            scrollRect.horizontalScrollbar.numberOfSteps = _totalSetItem;
            scrollRect.horizontalNormalizedPosition = 0;

            if(naviBar != null) {
                // With 0 books this is 1/0, which gives float infinity rather than an exception.
                float _unit = (float)1 / (float)_totalSetItem;

                naviBar.SetData(_totalSetItem, 0);

                for(int i = 0; i < naviBar.point.Count; i++) {
                    // Copied so each lambda captures its own index instead of the shared loop
                    // variable.
                    int _idx = i;
                    naviBar.point[_idx].GetComponent<Button>().onClick.RemoveAllListeners();
                    naviBar.point[_idx].GetComponent<Button>().onClick.AddListener(() => {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in");

                        // Targets the middle of the set's slice: with 3 sets, unit is 1/3, and
                        // index 1 gives 1/3 + 1/6 = 0.5.
                        float _curPos = _unit * _idx + (_unit * 0.5f);
                       
                        scrollRect.horizontalNormalizedPosition = (_curPos);
                        Debug.Log(string.Format("_curPos {0} _idx {1} _unit {2}", _curPos, _idx, _unit));

                    });
                }
                // Cleared first so repeated InitUIControl calls do not stack handlers that use old
                // counts.
                scrollRect.onValueChanged.RemoveAllListeners();
                scrollRect.onValueChanged.AddListener((Vector2 pos) => {
                    float _pos = pos.x;
                    for(int i = 0; i < _totalSetItem; i++) {
                        float _curPos = _unit * i;
                        // Each range reaches a tenth of a unit past its slice, and the loop stops
                        // at the first match, so at 0.35 with 3 sets index 0 wins.
                        float _nextPos = _unit * (i + 1) + (_unit * 0.1f);
                        Debug.Log(string.Format("_curPos {0} i {1} _nextPos {2}", _curPos, i, _nextPos));
                        if(_curPos <= _pos && _pos < _nextPos) {
                            Debug.Log(string.Format("naviBar {0} SetIndex {1} ", _curPos, i));
                            naviBar.SetIndex(i);
                            break;
                        }
                    }
                });
            }
        }
    }
}
