/*
 * Shows a collection gallery. When enabled after loading finishes, it posts the account's access
 * key to the collection endpoint and merges the server's per-course data into the app's course
 * order. It fills one tab button per course with collected and total series counts. The chosen
 * tab, or a default one, starts CoGenarateSeriesList, which sizes the grid, reuses or creates one
 * row per series of the selected app course and fills each row from the server series with the
 * same code. The rows are split into complete, continue and ready lists, which SortList reorders
 * as siblings before a staged fade-in. selectedTabIdx is never reset here, so a later refresh
 * reopens the same tab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Lorleria.Http;
using UnityEngine;
using UnityEngine.UI;
namespace Lorleria
{
    // 갤러리
    public class CollectionScript : MonoBehaviour
    {
        /// <summary>
        /// Passed to SetCurrentScreen on every enable.
        /// </summary>
        public eScreenType type = eScreenType.BookCollection;
        /// <summary>
        /// -1 means no tab has been chosen yet, and the response handler then picks a default. The
        /// value indexes courseList, AppManager.Instance.courseList and the tab buttons alike, so
        /// these must stay in the same order.
        /// </summary>
        public int selectedTabIdx = -1;
        [SerializeField]
        private List<CollectionListDao> courseList = new List<CollectionListDao>();

        [SerializeField]
        private Collection.FrameTabBtns frameTabBtn;
        [SerializeField]
        private Collection.FrameSeriesList frameSeriesList;

        [SerializeField]
        List<Collection.SeriesItem> _completeItems = new List<Collection.SeriesItem>();
        [SerializeField]
        List<Collection.SeriesItem> _continueItems = new List<Collection.SeriesItem>();
        [SerializeField]
        List<Collection.SeriesItem> _readyItems = new List<Collection.SeriesItem>();

        /// <summary>
        /// Returns early while the app is still loading, so on that enable there is no sound, no
        /// spinner and no request.
        /// </summary>
        private void OnEnable() {
            if( AppManager.Instance.bIsLoadingComplete == false ) {
                return;
            }

            AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in", 0.5f, null);
            // The spinner stays on until one of the response callbacks or the list coroutine turns
            // it off.
            AppManager.Instance.EnableSpinnerUI(true);
            AppManager.Instance.SetCurrentScreen(type);
            AppManager.Instance.EnableMenuUI(true);

            // The request is asynchronous, so the lines below run before any response arrives.
            RequestCollection();

            // Forces a generation-0 collection and unloads unreferenced assets right after the
            // request is sent, not after the list is rebuilt.
            System.GC.Collect(0, GCCollectionMode.Forced);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Needs a logged-in account, since the access key is read from the stored login response.
        /// The success and failure paths both hide the spinner.
        /// </summary>
        public void RequestCollection() {
            RequestDao requestDao = new RequestDao();
            requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            Debug.Log("<color=green>RequestCollection requestDao</color> : " + requestDao.ToString());

            RequestManager.Instance.doPost(Constants.urlCollection, requestDao, delegate(HTTPResponse res, ResponseDao responseDao) {
                // The latest collection response is also kept on the shared request manager.
                RequestManager.Instance.responseDao = responseDao;
                ResultDao result = responseDao.result;
                Debug.Log("<color=green>result resultMsg </color> : " + result.message);
                Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);
                // If the result is not a success, only the spinner is hidden, and the tabs and
                // rows keep their previous content.
                if( ResultDao.IsSucess(result) == true )
                {
                    // 서버에서 받은 시리즈 정보 저장(데이터만)
                    courseList.Clear();
                    // For each app course in order, this takes the first server course with the
                    // same name, ignoring case. A course the server lacks gets an empty
                    // placeholder whose total is the app's series count, and server courses not in
                    // the app list are dropped. For example, app [A, B] with server [b] gives
                    // [placeholder A, server b].
                    for(int i = 0; i < AppManager.Instance.courseList.Count; i++) {
                        var appCourse = AppManager.Instance.courseList[i];
                        bool bExistCourse = false;

                        foreach (var serCourse in responseDao.myCollection.courseList) {
                            string courseName = appCourse.name.ToLower();
                            if( serCourse.name.ToLower().Equals(courseName) == true ) {
                                bExistCourse = true;
                                courseList.Add(serCourse);
                                break;
                            }
                        }

                        if( bExistCourse == false ) {
                            CollectionListDao dao = new CollectionListDao();
                            dao.name = appCourse.name;
                            dao.totalSeriseCount = appCourse.seriesList.Count;
                            dao.mySerieslist = new List<SeriesDao>();
                            courseList.Add(dao);
                        }
                    }

                    // 서버 과정 데이터로 탭 버튼 셋팅
                    for(int i = 0; i < courseList.Count; i++) {
                        // Copied into a local so that each click lambda captures its own index
                        // rather than the shared loop variable.
                        int idxTab = i;
                        var serverCourse = courseList[idxTab];

                        int curCollectCnt = 0;
                        foreach (var serSeries in serverCourse.mySerieslist) {
                            int totalCnt = serSeries.totalCount;
                            int badgeCnt = serSeries.badgeCount;
                            // A series counts as complete once its badges reach or exceed its
                            // total: 3 of 3 or 4 of 3 gives 1, while 2 of 3 gives 0. The tab's
                            // current count is the number of complete series.
                            serSeries.complete = (badgeCnt < totalCnt) ? 0 : 1;

                            if( serSeries.complete == 1 ) {
                                curCollectCnt++;
                            }
                        }
                        // The tab total comes from totalSeriseCount, not from the returned series,
                        // so series the server did not list still count toward it.
                        int totalCollectCnt = serverCourse.totalSeriseCount;

                        var tabBtn = frameTabBtn.tabBtns[idxTab];
                        foreach (var txt in tabBtn.textBtn) {
                            txt.text = serverCourse.name;
                        }
                        foreach (var txt in tabBtn.textTotalCnt) {
                            txt.text = totalCollectCnt.ToString();
                        }
                        foreach (var txt in tabBtn.textCurrentCnt) {
                            txt.text = curCollectCnt.ToString();
                        }
                        
                        // This runs on every successful response, so old listeners are removed
                        // first; otherwise each refresh would add another handler to the same
                        // button.
                        tabBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                        tabBtn.GetComponent<Button>().onClick.AddListener(() => {
                            AppManager.Instance.EnableSpinnerUI(true);
                            AppManager.Instance.PlayEffect("sound_studycommon_sfx_tab", 0.5f, null);

                            selectedTabIdx = idxTab;
                            frameTabBtn.SetActiveBtn(selectedTabIdx);
                            // courseList is read at click time, so a click after a later refresh
                            // uses the newest data; the scroll position is then reset to the top.
                            StartCoroutine(CoGenarateSeriesList(courseList[selectedTabIdx].mySerieslist));
                            frameSeriesList.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
                        });
                    }

                    // 인덱스에 맞게 하단 불개구리 탭 버튼과 그 아래 시리즈 리스트 출력
                    if( selectedTabIdx == -1 ) {
                        // Default tab: if the server returned exactly one course, named bullfrog
                        // in any case, tab 1 is chosen; otherwise tab 0.
                        if( responseDao.myCollection.courseList.Count == 1 && responseDao.myCollection.courseList[0].name.ToLower().Equals("bullfrog") ) {
                            selectedTabIdx = 1;
                        }
                        else {
                            selectedTabIdx = 0;
                        }
                    }
                    // By this point selectedTabIdx holds either the earlier choice or the default,
                    // so the list is regenerated for that tab.
                    if( selectedTabIdx != -1 ) {
                        frameTabBtn.SetActiveBtn(selectedTabIdx);

                        StartCoroutine(CoGenarateSeriesList(courseList[selectedTabIdx].mySerieslist));
                    }

                    AppManager.Instance.EnableSpinnerUI(false);
                }
                else {
                    AppManager.Instance.EnableSpinnerUI(false);
                }
            }, // end doPost Success 
            delegate(HTTPRequest req, HTTPResponse res) 
            {
                // A failed request only hides the spinner and leaves the screen as it was.
                AppManager.Instance.EnableSpinnerUI(false);
            }); // end doPost
        }

        // 서버와 로비 과정 데이터로 리스트 오브젝트 생성 및 정렬
        IEnumerator CoGenarateSeriesList(List<SeriesDao> _serverSeriesList = null) {
            int cnt = 0;

            // 초기화
            cnt = 0;
            // Hides the previous run's rows. Complete rows are hidden one per frame, then the rest
            // in batches of five on the same counter; for example, with 2 complete rows the first
            // wait in the continue loop comes after its third row.
            foreach( var item in _completeItems ) { item.GetComponent<CanvasGroup>().alpha = 0; ++cnt; yield return new WaitForEndOfFrame(); }
            foreach( var item in _continueItems ) { item.GetComponent<CanvasGroup>().alpha = 0; if( (++cnt % 5) == 0 ) yield return new WaitForEndOfFrame(); }
            foreach( var item in _readyItems ) { item.GetComponent<CanvasGroup>().alpha = 0; if( (++cnt % 5) == 0 ) yield return new WaitForEndOfFrame(); }
            // Only the group lists are cleared; the row objects stay in frameSeriesList.items for
            // reuse.
            _completeItems.Clear();
            _continueItems.Clear();
            _readyItems.Clear();

            // 아이템 간격
            if( frameSeriesList.rectWidth == 0 ) {
                yield return new WaitForEndOfFrame();
            }
            float width = frameSeriesList.tfContent.parent.GetComponent<RectTransform>().rect.width;
            // The grid is recalculated only when the measured width changes, with rectWidth acting
            // as the cached value.
            if( frameSeriesList.rectWidth != width ) {
                frameSeriesList.rectWidth = width;

                // 레이아웃 설정값
                GridLayoutGroup layoutGroup = frameSeriesList.tfContent.GetComponent<GridLayoutGroup>();
                Vector2 itemSize = layoutGroup.cellSize;
                // Number of columns that fit at the current cell width, using integer division.
                // For example, width 1000 with padding 20+20 and cell 180 gives 960/180 = 5.
                int itemCnt = (int)(width - layoutGroup.padding.left - layoutGroup.padding.right) / (int)itemSize.x;
                // If fewer than five columns fit, the count is forced to five and the square cells
                // shrink to fit.
                if( itemCnt < 5 ) {
                    itemCnt = 5;

                    float space = 6f;
                    float itemWidth = (float)(width - layoutGroup.padding.left - layoutGroup.padding.right - (space * itemCnt-1)) / 5f;
                    layoutGroup.cellSize = new Vector2(itemWidth, itemWidth);
                }

                // Shares the leftover width between columns; in the example, (960 - 5*180) / 4 =
                // 15. Since itemCnt is at least 5, the divisor is never zero.
                float spacing = (width - layoutGroup.padding.left - layoutGroup.padding.right - ((float)layoutGroup.cellSize.x * itemCnt)) / (itemCnt-1);
                layoutGroup.constraintCount = itemCnt;
                layoutGroup.spacing = new Vector2(spacing, layoutGroup.spacing.y);

                Debug.Log(string.Format(" _width {0}  _itemCnt {1}  _spacing {2} ", width, itemCnt, spacing));
            }


            // 리스트 숨기기
            foreach( var item in frameSeriesList.items ) {
                item.gameObject.SetActive(false);
            }

            // 갱신
            int _curCompleteCnt = 0;
            int _curUncompleteCnt = 0;
            int _cntLoop = 0;
            // Rows follow the app course's series order and names; server data supplies only
            // counts and badges.
            var appCourse = AppManager.Instance.courseList[selectedTabIdx];
            foreach( SeriesDao _seriesDao in appCourse.seriesList ) {
                string _seriesName = _seriesDao.name;

                // 시리즈 리스트에서 특정 시디즈 이름을 갖는 인덱스 추출
                int _seriesIdx = frameSeriesList.items.FindIndex(delegate(Collection.SeriesItem series) {
                    return series.textSeriesName.text.ToLower().Equals(_seriesName.ToLower());
                });            

                // 없으면 시리즈 추가
                if( _seriesIdx == -1 ) {
                    // A new row goes at the end of items, so its index is the old count.
                    _seriesIdx = frameSeriesList.items.Count;
                    Collection.SeriesItem _item = GameObject.Instantiate(frameSeriesList.prefabItem).GetComponent<Collection.SeriesItem>();
                    _item.transform.SetParent(frameSeriesList.tfContent);
                    _item.transform.localPosition = Vector3.zero;
                    _item.transform.localScale = Vector3.one;
                    _item.textSeriesName.text = _seriesName;
                    frameSeriesList.items.Add(_item);

                    while( _seriesIdx > frameSeriesList.items.Count - 1 ) {
                        yield return new WaitForEndOfFrame();
                    }
                }                

                Collection.SeriesItem series = frameSeriesList.items[_seriesIdx];
                series.gameObject.SetActive(true);
                // The name is rewritten in the app's casing even when the row was matched
                // case-insensitively.
                series.textSeriesName.text = _seriesName;

                // 서버 데이터에서 특정 시리즈 이름을 갖는 인덱스 추출
                int idxBoosFindSeries = (_serverSeriesList == null) ? -1 : _serverSeriesList.FindIndex(delegate(SeriesDao serise) {
                    return serise.code.Equals(_seriesDao.code);
                });

                // 서버 데이터 없으면        
                if (idxBoosFindSeries == -1) {        
                    series.textCurrentCnt.text = "0";
                    series.textTotalCnt.text = _seriesDao.bookList.Count.ToString();
                    series.imgEdge.overrideSprite = series.spriteBG;
                    series.imageLoader.gameObject.SetActive(true);
                    series.imageLoader.GetCoverImg(_seriesDao.badge);
                    series.objComplete.SetActive(false);
                    series.objBadgeCnt.SetActive(false);
                    series.textCurrentCnt.transform.parent.gameObject.SetActive(true);
                    _readyItems.Add(series);
                }
                else {
                    // 서버 데이터 있으면     
                    SeriesDao serverSeries = (SeriesDao)_serverSeriesList[idxBoosFindSeries];    // 모은 정보
                    // A server entry with zero badges looks the same as the case above, but its
                    // total comes from the server.
                    if( serverSeries.badgeCount == 0 ) {
                        series.textCurrentCnt.text = "0";
                        series.textTotalCnt.text = serverSeries.totalCount.ToString();
                        series.imgEdge.overrideSprite = series.spriteBG;
                        series.imageLoader.gameObject.SetActive(true);
                        series.imageLoader.GetCoverImg(serverSeries.badge);
                        series.objComplete.SetActive(false);
                        series.objBadgeCnt.SetActive(false);
                        series.textCurrentCnt.transform.parent.gameObject.SetActive(true);                        
                        _readyItems.Add(series);
                    }
                    else {
                        Debug.Log(string.Format("series idxServerSeriesInfo {0} cnt {1}", idxBoosFindSeries, _serverSeriesList.Count));
                        // With totalCount 5, a badgeCount of 3 shows 3/5 with the plain edge and
                        // an x3 badge and goes to continue. A badgeCount of 5 uses the complete
                        // background, shows the complete mark, hides the count label and goes to
                        // complete. A badgeCount of 6 shows the complete mark but keeps the plain
                        // edge and goes to continue.
                        series.textCurrentCnt.text = serverSeries.badgeCount.ToString();
                        series.textTotalCnt.text = serverSeries.totalCount.ToString();
                        series.imgEdge.overrideSprite = (serverSeries.badgeCount != serverSeries.totalCount) ? series.spriteBG : series.spriteCompleteBG;
                        series.objComplete.SetActive((serverSeries.badgeCount >= serverSeries.totalCount) );
                        series.objBadgeCnt.SetActive(serverSeries.badgeCount != 0);
                        series.textBadgeCnt.text = string.Format("x{0}", serverSeries.badgeCount);
                        series.imageLoader.gameObject.SetActive(true);
                        series.imageLoader.GetCoverImg(serverSeries.badge);

                        if( serverSeries.badgeCount != serverSeries.totalCount ) {
                            series.textCurrentCnt.transform.parent.gameObject.SetActive(true);
                            _continueItems.Add(series);
                            _curUncompleteCnt++;
                        }
                        else {
                            series.textCurrentCnt.transform.parent.gameObject.SetActive(false);
                            _curCompleteCnt++;
                            _completeItems.Add(series);
                        }
                    }
                }

                // 시리즈 클릭 버튼
                series.GetComponent<Button>().onClick.RemoveAllListeners();
                series.GetComponent<Button>().onClick.AddListener(() => {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_tab", 0.5f, null);
                    Debug.Log("series name " + _seriesDao.name);
                    // Stored in lowercase because the topic lookup below compares lowercased
                    // series names.
                    AppManager.Instance.selectSeriesName = _seriesDao.name.ToLower();

                    // 해당 시리즈가 어느 Topic에 있는지도 저장하기
                    for( int j = 0; j < AppManager.Instance.topicList.Count; j++ ) {
                        if( AppManager.Instance.topicList[j].bookList.Any( book => book.seriesName.ToLower().Equals(AppManager.Instance.selectSeriesName)) ) {
                            AppManager.Instance.indexTopic = j+1; // 인덱스 저장
                            break;
                        }
                    }

                    // The drawer's search is opened with that topic position.
                    AppManager.Instance.objDrawer.GetComponent<DrawerScript>().ClickSearch(AppManager.Instance.indexTopic);
                });

                _cntLoop++;
            };


            // 오름/내림 차순
            SortList(true);

            // The spinner is hidden after sorting, before the rows fade in.
            AppManager.Instance.EnableSpinnerUI(false);

            // 리스트 페이드
            cnt = 0;
            // Rows are shown again in the same pattern used to hide them: complete rows one per
            // frame, the others in batches of five.
            foreach( var item in _completeItems ) { item.GetComponent<CanvasGroup>().alpha = 1; ++cnt; yield return new WaitForEndOfFrame(); }
            foreach( var item in _continueItems ) { item.GetComponent<CanvasGroup>().alpha = 1; if( (++cnt % 5) == 0 ) yield return new WaitForEndOfFrame(); }
            foreach( var item in _readyItems ) { item.GetComponent<CanvasGroup>().alpha = 1; if( (++cnt % 5) == 0 ) yield return new WaitForEndOfFrame(); }
        }

        /// <summary>
        /// Only ready rows are sorted, by displayed name using the culture-sensitive string
        /// CompareTo, ascending unless false is passed. Complete rows are then placed at the first
        /// sibling indexes in list order, and ready rows are moved one by one to the end. This
        /// leaves continue rows and hidden rows between the two groups, in their existing order.
        /// </summary>
        private void SortList(bool _bIsAscending)
        {
            // 오름/내림 차순
            if( _bIsAscending ) {
                _readyItems.Sort(delegate(Collection.SeriesItem p1, Collection.SeriesItem p2) {
                    return p1.textSeriesName.text.CompareTo(p2.textSeriesName.text);
                });
            }
            else {
                _readyItems.Sort(delegate(Collection.SeriesItem p1, Collection.SeriesItem p2) {
                    return p2.textSeriesName.text.CompareTo(p1.textSeriesName.text);
                });
            }

            for (int i=0; i<_completeItems.Count; i++) {
                _completeItems[i].transform.SetSiblingIndex(i);
            }
            for (int i=0; i<_readyItems.Count; i++) { _readyItems[i].transform.SetAsLastSibling(); }
        }
    }
}
