/*
 * Runs a book search screen. On enable it posts the logged-in account's access key, copies the
 * returned per-book progress into the shared course catalogue held by AppManager, then wires up
 * the course combo box, the keyword input, the search button and the topic tabs. Every filter
 * change ends in SearchItem, which first calls SetTopicItems_LoopScroll to rebuild the tab counts
 * and the flat list of matching books, then picks the matching series and hands both lists to the
 * looping scroll view. _seriesList and _topicList hold the current course scope, _keyword and
 * _bIsKeyword hold the text filter, and _topicIdx holds the selected tab. OnDisable removes the
 * input and combo listeners that the response handler binds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Lorleria;
using Lorleria.Http;
using Lorleria.Popup;
using BestHTTP;
using Lorleria.Common;
using Lorleria.Main;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

public class SearchScript : MonoBehaviour
{
    /// <summary>
    /// View that draws the filtered series; SearchItem fills its lists and filter fields before
    /// each refill.
    /// </summary>
    [FormerlySerializedAs("frameSeriesListNew")]
    [SerializeField] private FrameSeriesListNewVersion _frameSeriesListNew;
    [SerializeField][FormerlySerializedAs("frameInputField")] private FrameInputField _frameInputField;
    [SerializeField][FormerlySerializedAs("frameTopics")] private FrameTopics _frameTopics;
    [FormerlySerializedAs("objNotFound")]
    [SerializeField] private GameObject _objNotFound;
    [FormerlySerializedAs("comboBoxCourse")]
    [SerializeField] private ComboBox _comboBoxCourse;
    [FormerlySerializedAs("bIsBookLoading")]
    [SerializeField] private bool _bIsBookLoading = false;

    /// <summary>
    /// Screen type passed to AppManager.SetCurrentScreen each time the screen is enabled after
    /// loading.
    /// </summary>
    public eScreenType type = eScreenType.BookSearch;

    /// <summary>
    /// Selected topic tab. 0 is the all-topics tab; any other value is a 1-based index into
    /// AppManager.Instance.topicList, so tab 3 filters by topicList[2].name.
    /// </summary>
    [SerializeField][FormerlySerializedAs("topicIdx")] private int _topicIdx = 0;
    /// <summary>
    /// Active filter text, stored trimmed and lower-cased by SearchItem and compared against new
    /// input so repeated searches are skipped.
    /// </summary>
    [SerializeField][FormerlySerializedAs("keyword")] private string _keyword = "";
    /// <summary>
    /// True only when _keyword is non-empty; it decides whether topic counts include every book or
    /// only keyword matches.
    /// </summary>
    private bool _bIsKeyword = false;

    /// <summary>
    /// Series in the current course scope: either every course's series or those of one chosen
    /// course. SearchItem filters it further.
    /// </summary>
    [FormerlySerializedAs("seriesList")]
    [SerializeField] private List<SeriesDao> _seriesList = new List<SeriesDao>();
    /// <summary>
    /// Topics in scope. For a single course these are copies whose bookList holds only that
    /// course's books, so AppManager's own topics keep their full lists.
    /// </summary>
    [SerializeField][FormerlySerializedAs("topicList")] private List<TopicDao> _topicList = new List<TopicDao>();
    /// <summary>
    /// Result of SearchItem: matching series sorted by name. It is replaced by a new list on each
    /// run and then given to the view.
    /// </summary>
    private List<SeriesDao> _tempSeriesList = new List<SeriesDao>();
    /// <summary>
    /// Books from every topic in scope that pass the course and keyword filters, filled by
    /// SetTopicItems_LoopScroll and passed to the view as bookDaoList.
    /// </summary>
    private List<BookItemDao> _tempBookList = new List<BookItemDao>();

    private float _screenHeight;

    private string _courseName;

    /// <summary>
    /// Applies the keyword and the selected tab to _seriesList. A series is kept when at least one
    /// of its books is in the selected topic (any topic on tab 0) and, if a keyword is set,
    /// contains it in the title, series name or ISBN. Example: input " Frog " becomes "frog"; a
    /// series whose only book, "Frog Days", is in topicList[1] shows on tab 0 and tab 2 but not on
    /// tab 1.
    /// </summary>
    private void SearchItem(string keyword)
    {
        Debug.Log("SetSearchItem keyword " + keyword);

        // Whitespace-only input counts as empty and clears the filter, so the full scope is shown
        // again.
        keyword = keyword.Trim();
        
        if (keyword.Length == 0)
        {
            _keyword = "";
            _bIsKeyword = false;
        }
        else
        {
            _keyword = keyword.ToLower();
            _bIsKeyword = !string.IsNullOrEmpty(_keyword);
        }

        // Tab badges and _tempBookList are rebuilt before the series are filtered, so they reflect
        // the new keyword. Their counts ignore the selected tab.
        SetTopicItems_LoopScroll();

        var bIsAllTopics = _topicIdx == 0;
        // _topicList is built from topicList in the same order, so the name taken from
        // AppManager's list matches the tab the user pressed.
        var curTopic = bIsAllTopics ? "" : AppManager.Instance.topicList[_topicIdx - 1].name;

        _tempSeriesList.Clear();

        foreach (var _seriesDao in _seriesList)
        {
            var bIsAdd = false;
            var _bookList = _seriesDao.bookList;

            foreach (var _bookDao in _bookList)
            {
                if (bIsAllTopics || _bookDao.topicName.Equals(curTopic))
                {
                    if (_bIsKeyword)
                    {
                        if (_bookDao.title.Trim().ToLower().Contains(_keyword.Trim()) || _bookDao.seriesName.Trim().ToLower().Contains(_keyword.Trim()) || _bookDao.isbn.Trim().ToLower().Contains(_keyword.Trim()))
                        {
                            bIsAdd = true;
                            // One matching book is enough to keep the series, so the rest of its
                            // books are not checked.
                            break;
                        }
                    }
                    else
                    {
                        bIsAdd = true;
                        break;
                    }
                }
            }

            if (bIsAdd)
            {
                _tempSeriesList.Add(_seriesDao);
            }
        }
        
        // Gives an alphabetical list that does not depend on catalogue order. OrderBy is stable,
        // so series with equal names keep their catalogue order.
        _tempSeriesList = _tempSeriesList.OrderBy(series=> series.name).ToList();

        _frameSeriesListNew.idxCombo = _comboBoxCourse.idxCombo;
        _frameSeriesListNew.keyword = _keyword;
        _frameSeriesListNew.bIsKeyword = _bIsKeyword;
        _frameSeriesListNew.bookDaoList = _tempBookList;
        _frameSeriesListNew.seriesDaoList = _tempSeriesList;

        // totalCount must be set before RefillCells so the scroll view builds one cell per
        // matching series. A count of zero leaves it empty, and the not-found object below is
        // shown instead.
        _frameSeriesListNew.scrollRect.totalCount = _tempSeriesList.Count;
        _frameSeriesListNew.scrollRect.RefillCells();

        Debug.Log(string.Format("SetSearchItem seriesList {0}", _tempSeriesList.Count));
        Debug.Log(string.Format("SetSearchItem bookList {0}", _tempBookList.Count));

        _objNotFound.SetActive(_tempSeriesList.Count == 0);
    }

    /// <summary>
    /// 유저의 전체 저장 정보 요청
    /// </summary>
    public void RequestSearch_LoopScroll()
    {
        // Reads the account from the login response, so a login must have completed first. The
        // reply goes to OnResponseSearch.
        RequestDao requestDao = new RequestDao();
        requestDao.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;
        Debug.Log($"<color=green>RequestMain requestDao</color> : {requestDao.ToString()}");

        Singleton<RequestManager>.Instance.doPost(Constants.urlSearch, requestDao, OnResponseSearch, (req, res) =>
        {
        });
    }

    /// <summary>
    /// Search 응답
    /// </summary>
    void OnResponseSearch(HTTPResponse res, ResponseDao responseDao)
    {
        // Hides the spinner that OnEnable turned on as soon as any response arrives, whether it
        // succeeded or not.
        AppManager.Instance.EnableSpinnerUI(false);

        var resultDao = responseDao.result;
        Debug.Log($"<color=green>result resultMsg </color> : {resultDao.message}");
        Debug.Log($"<color=green>result resultCode</color> : {resultDao.resultCode}");

        // Everything after this runs only on success. Otherwise the screen is left without freshly
        // bound listeners or a new search.
        if (ResultDao.IsSucess(resultDao))
        {
            // For each catalogue book whose idx appears in myBookList, complete and use are
            // copied. status is copied only when non-empty, so an empty server status keeps the
            // local value.
            foreach (var _courseDao in AppManager.Instance.courseList)
            {
                foreach (var _seriesDao in _courseDao.seriesList)
                {
                    var curBookCnt = _seriesDao.bookList.Count;
                    var completeBookCnt = 0;

                    foreach (var _bookDao in _seriesDao.bookList)
                    {
                        var foundIdx = responseDao.myBookList.FindIndex(book => book.idx == _bookDao.idx);

                        if (foundIdx != -1)
                        {
                            _bookDao.complete = responseDao.myBookList[foundIdx].complete;
                            _bookDao.use = responseDao.myBookList[foundIdx].use;

                            if (!string.IsNullOrEmpty(responseDao.myBookList[foundIdx].status))
                            {
                                _bookDao.status = responseDao.myBookList[foundIdx].status;
                            }
                        }

                        if (_bookDao.complete == 1)
                        {
                            completeBookCnt++;
                        }
                    }

                    // A series counts as complete only when every book has complete == 1. With 3
                    // of 4 books complete it gets 0. A series with no books gets 1, because 0 < 0
                    // is false.
                    _seriesDao.complete = completeBookCnt < curBookCnt ? 0 : 1;
                }
            }

            // Each successful response clears the keyword filter. OnEnable already emptied the
            // input field.
            _keyword = "";
            _bIsKeyword = !string.IsNullOrEmpty(_keyword);

            // AppManager.indexTopic keeps the last topic tab pressed, so reopening the screen
            // returns to it. A value of -1 means no topic is remembered.
            if (AppManager.Instance.indexTopic != -1)
            {
                _topicIdx = AppManager.Instance.indexTopic;
            }
            else
            {
                _topicIdx = 0;
            }

            // Local flag captured by the backdrop, header and item lambdas, so they share one open
            // or closed state. It starts closed each time a response is handled.
            bool _bIsShowComboBox = false;

            _comboBoxCourse.itemContainer.SetActive(_bIsShowComboBox);
            _comboBoxCourse.objDimmed.SetActive(_bIsShowComboBox);

            // Clearing before adding keeps exactly one handler per button even though this runs on
            // every enable.
            _comboBoxCourse.objDimmed.GetComponent<Button>().onClick.RemoveAllListeners();
            // Tapping the dimmed backdrop closes the dropdown and flips the arrows back.
            _comboBoxCourse.objDimmed.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_close");
                _bIsShowComboBox = false;
                _comboBoxCourse.objArrowDown.SetActive(!_bIsShowComboBox);
                _comboBoxCourse.objArrowUp.SetActive(_bIsShowComboBox);
                _comboBoxCourse.itemContainer.SetActive(_bIsShowComboBox);
                _comboBoxCourse.objDimmed.SetActive(_bIsShowComboBox);
            });

            _comboBoxCourse.objSelectedItem.GetComponent<Button>().onClick.RemoveAllListeners();
            // Toggles the dropdown. Item handlers are rebound only when it opens.
            _comboBoxCourse.objSelectedItem.GetComponent<Button>().onClick.AddListener(() =>
            {
                _bIsShowComboBox = !_bIsShowComboBox;
                AppManager.Instance.PlayEffect(_bIsShowComboBox ? "sound_common_button_default_in" : "sound_common_button_default_close");

                _comboBoxCourse.objArrowDown.SetActive(!_bIsShowComboBox);
                _comboBoxCourse.objArrowUp.SetActive(_bIsShowComboBox);
                _comboBoxCourse.itemContainer.SetActive(_bIsShowComboBox);
                _comboBoxCourse.objDimmed.SetActive(_bIsShowComboBox);

                if (_bIsShowComboBox)
                {
                    for (int i = 0; i < _comboBoxCourse.items.Count; i++)
                    {
                        // A per-iteration copy is needed because a C# for-loop variable is shared,
                        // so capturing i would give every handler the final value.
                        var _idx = i;

                        _comboBoxCourse.items[i].GetComponent<Button>().onClick.RemoveAllListeners();
                        _comboBoxCourse.items[i].GetComponent<Button>().onClick.AddListener(() =>
                        {
                            // Index 0 is all courses and 1 and 2 are the two named courses. The
                            // label is also matched against course names, ignoring case, further
                            // down.
                            string _courseName = "All";

                            AppManager.Instance.PlayEffect("sound_common_button_default_close");
                            _comboBoxCourse.idxCombo = _idx;

                            if (_comboBoxCourse.idxCombo == 0)
                            {
                                _courseName = "All";
                            }
                            else if (_comboBoxCourse.idxCombo == 1)
                            {
                                _courseName = "Pogo";
                            }
                            else if (_comboBoxCourse.idxCombo == 2)
                            {
                                _courseName = "Bullfrog";
                            }

                            _comboBoxCourse.objSelectedItem.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = _courseName;

                            // Rebuilds the scope lists the same way Start and the preselection
                            // path do, then reruns the search with the current keyword.
                            _seriesList.Clear();
                            _topicList.Clear();

                            if (_comboBoxCourse.idxCombo == 0)
                            {
                                foreach (var _courseDao in AppManager.Instance.courseList)
                                {
                                    foreach (var _seriesDao in _courseDao.seriesList)
                                    {
                                        _seriesList.Add(_seriesDao);
                                    }
                                }

                                foreach (var _topicDao in AppManager.Instance.topicList)
                                {
                                    _topicList.Add(_topicDao);
                                }
                            }
                            else
                            {
                                foreach (var _courseDao in AppManager.Instance.courseList)
                                {
                                    // Only the first course whose name matches, ignoring case,
                                    // adds its series.
                                    if (_courseDao.name.ToLower().Equals(_courseName.ToLower()))
                                    {
                                        foreach (var _seriesDao in _courseDao.seriesList)
                                        {
                                            _seriesList.Add(_seriesDao);
                                        }

                                        break;
                                    }
                                }

                                // Each topic is copied so that trimming its bookList to one course
                                // leaves AppManager's topics untouched. Topics with no books in
                                // that course stay with empty lists, which keeps tab positions
                                // aligned with topicList.
                                foreach (var _topicDao in AppManager.Instance.topicList)
                                {
                                    var _tempTopicDao = new TopicDao();
                                    _tempTopicDao.CopyTopicDao(_topicDao);
                                    _tempTopicDao.bookList = new List<BookItemDao>();

                                    foreach (var _bookDao in _topicDao.bookList)
                                    {
                                        if (_bookDao.courseName.ToLower().Equals(_courseName.ToLower()))
                                        {
                                            _tempTopicDao.bookList.Add(_bookDao);
                                        }
                                    }

                                    _topicList.Add(_tempTopicDao);
                                }
                            }

                            _bIsShowComboBox = false;
                            _comboBoxCourse.objArrowDown.SetActive(!_bIsShowComboBox);
                            _comboBoxCourse.objArrowUp.SetActive(_bIsShowComboBox);
                            _comboBoxCourse.itemContainer.SetActive(_bIsShowComboBox);
                            _comboBoxCourse.objDimmed.SetActive(_bIsShowComboBox);

                            SearchItem(_keyword);
                        });

                        // The first child of each item is its check mark, shown only on the
                        // current course.
                        _comboBoxCourse.items[i].transform.GetChild(0).gameObject.SetActive(_comboBoxCourse.idxCombo == _idx);
                    }
                }
            });

            // idxCombo stays on the combo box between enables, so the header label is synced to it
            // here.
            if (_comboBoxCourse.idxCombo == 0)
            {
                _comboBoxCourse.objSelectedItem.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "All";
            }
            else if (_comboBoxCourse.idxCombo == 1)
            {
                _comboBoxCourse.objSelectedItem.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Pogo";
            }
            else if (_comboBoxCourse.idxCombo == 2)
            {
                _comboBoxCourse.objSelectedItem.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Bullfrog";
            }

            _frameInputField.inputField.onValueChanged.RemoveAllListeners();
            _frameInputField.inputField.onValueChanged.AddListener(keyword =>
            {
                // A single character does not search, but clearing the field does, which restores
                // the unfiltered list. Example: "a" returns early, "ab" searches, and "" searches.
                if (keyword.Length > 0 && keyword.Length < 2)
                {
                    return;
                }

                // Skips input that differs from the active keyword only in case. _keyword is
                // trimmed, so "ab " is not equal to "ab" and searches again.
                if (_keyword.ToLower().Equals(keyword.ToLower()))
                {
                    return;
                }

                SearchItem(keyword);
            });

            _frameInputField.inputField.onEndEdit.RemoveAllListeners();
            _frameInputField.inputField.onEndEdit.AddListener(fieldValue =>
            {
                // onEndEdit also fires when focus is lost, so a search runs only if Return or
                // keypad Enter is held at that moment.
                if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter))
                {
                    if (_keyword.Trim().ToLower().Equals(_frameInputField.inputField.text.Trim().ToLower()))
                    {
                        return;
                    }

                    SearchItem(_frameInputField.inputField.text.ToLower());
                }
            });

            _frameInputField.btnSearch.onClick.RemoveAllListeners();
            _frameInputField.btnSearch.onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in");

                // Unlike the Enter path, this comparison does not trim, so trailing spaces cause a
                // fresh search.
                if (_keyword.ToLower().Equals(_frameInputField.inputField.text.ToLower()))
                {
                    return;
                }

                SearchItem(_frameInputField.inputField.text.ToLower());
            });
            
            // One tab per topic plus the leading all-topics tab. Missing tabs are created from the
            // prefab, and every child of each new instance is appended to topics, which
            // SetTopicItems_LoopScroll indexes by tab position.
            var _topicCnt = AppManager.Instance.topicList.Count + 1;

            if (_frameTopics.tfContent.childCount < _topicCnt)
            {
                var _createTopicCnt = _topicCnt - _frameTopics.tfContent.childCount;

                for (int i = 0; i < _createTopicCnt; i++)
                {
                    var _goTopics = Instantiate(_frameTopics.prefabTopicItem, _frameTopics.tfContent, false);

                    for (int j = 0; j < _goTopics.transform.childCount; j++)
                    {
                        _frameTopics.topics.Add(_goTopics.transform.GetChild(j).GetComponent<TopicItem>());
                    }
                }
            }

            // A course chosen elsewhere, given in lower case, overrides the combo box and clears
            // the remembered tab. The value is reset to empty afterwards, so it applies once. A
            // non-empty name other than the two known ones selects all courses.
            if (!string.IsNullOrEmpty(AppManager.Instance.selectCourseName))
            {
                AppManager.Instance.indexTopic = -1;
                var _tempCourseName = AppManager.Instance.selectCourseName;

                if (_tempCourseName.Equals("pogo"))
                {
                    _comboBoxCourse.idxCombo = 1;
                    _tempCourseName = "Pogo";
                }
                else if (_tempCourseName.Equals("bullfrog"))
                {
                    _comboBoxCourse.idxCombo = 2;
                    _tempCourseName = "Bullfrog";
                }
                else
                {
                    _comboBoxCourse.idxCombo = 0;
                    _tempCourseName = "All";
                }

                _comboBoxCourse.objSelectedItem.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = _tempCourseName;

                _seriesList.Clear();
                _topicList.Clear();

                if (_comboBoxCourse.idxCombo == 0)
                {
                    foreach (var _courseDao in AppManager.Instance.courseList)
                    {
                        foreach (var _seriesDao in _courseDao.seriesList)
                        {
                            _seriesList.Add(_seriesDao);
                        }
                    }

                    foreach (var _topicDao in AppManager.Instance.topicList)
                    {
                        _topicList.Add(_topicDao);
                    }
                }
                else
                {
                    foreach (var _courseDao in AppManager.Instance.courseList)
                    {
                        if (_courseDao.name.ToLower().Equals(_tempCourseName.ToLower()))
                        {
                            foreach (var _seriesDao in _courseDao.seriesList)
                            {
                                _seriesList.Add(_seriesDao);
                            }

                            break;
                        }
                    }

                    foreach (var _topicDao in AppManager.Instance.topicList)
                    {
                        var _tempTopicDao = new TopicDao();
                        _tempTopicDao.CopyTopicDao(_topicDao);
                        _tempTopicDao.bookList = new List<BookItemDao>();

                        foreach (var _bookDao in _topicDao.bookList)
                        {
                            if (_bookDao.courseName.ToLower().Equals(_tempCourseName.ToLower()))
                            {
                                _tempTopicDao.bookList.Add(_bookDao);
                            }
                        }

                        _topicList.Add(_tempTopicDao);
                    }
                }

                AppManager.Instance.selectCourseName = "";
            }

            // Read again after the course block, which may have set indexTopic to -1, so a
            // preselected course always opens on the all-topics tab.
            if (AppManager.Instance.indexTopic != -1)
            {
                _topicIdx = AppManager.Instance.indexTopic;
            }
            else
            {
                _topicIdx = 0;
            }

            _frameSeriesListNew.scrollRect.verticalNormalizedPosition = 0;
            _frameTopics.SelectItem(_topicIdx);
            _frameTopics.SetScrollPos(_topicIdx);

            // A preselected series name becomes the keyword across all courses and overrides any
            // preselected course. SearchItem lower-cases it below, and the value is cleared so it
            // applies once.
            if (!string.IsNullOrEmpty(AppManager.Instance.selectSeriesName))
            {
                _bIsKeyword = true;
                _keyword = AppManager.Instance.selectSeriesName;
                _frameInputField.inputField.text = AppManager.Instance.selectSeriesName;

                _comboBoxCourse.idxCombo = 0;
                _comboBoxCourse.objSelectedItem.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "All";

                _seriesList.Clear();
                _topicList.Clear();

                if (_comboBoxCourse.idxCombo == 0)
                {
                    foreach (var _courseDao in AppManager.Instance.courseList)
                    {
                        foreach (var _seriesDao in _courseDao.seriesList)
                        {
                            _seriesList.Add(_seriesDao);
                        }
                    }

                    foreach (var _topicDao in AppManager.Instance.topicList)
                    {
                        _topicList.Add(_topicDao);
                    }
                }

                AppManager.Instance.selectSeriesName = "";
            }

            // A single refresh after every preselection has been applied.
            SearchItem(_keyword);
        }
    }
    
    /// <summary>
    /// Fills tabs 1 to n from _topicList and tab 0 with their sum, while collecting the passing
    /// books into _tempBookList. Example: with keyword "ab", topic A has 3 books with 1 match and
    /// topic B has 2 books with 2 matches, so the badges show 1 and 2, the all-topics tab shows 3,
    /// and _tempBookList holds 3 books. A book listed under two topics is counted and added twice.
    /// </summary>
    void SetTopicItems_LoopScroll()
    {
        _tempBookList.Clear();
        var _totalCnt = 0;

        var topicIdx = 1;
        foreach (var _topicDao in _topicList)
        {
            var topicCnt = 0;
            var seriesIdx = topicIdx;

            // topics[0] is reserved for all topics, so the k-th entry of _topicList uses tab k+1.
            // The list must already hold enough tabs, which OnResponseSearch creates before its
            // first search.
            TopicItem _topicItem = _frameTopics.topics[seriesIdx];
            _topicItem.gameObject.SetActive(true);
            _topicItem.SetTopicName(_topicDao.name);
            _topicItem.textTopicCnt.transform.parent.gameObject.SetActive(true);

            if (!_bIsKeyword)
            {
                // With no keyword, course 0 counts every book in the topic. Courses 1 and 2 count
                // only books whose course name matches theirs, ignoring case.
                if (_comboBoxCourse.idxCombo == 0)
                {
                    foreach (var book in _topicDao.bookList)
                    {
                        _tempBookList.Add(book);
                    }

                    _topicItem.topicCnt = _topicDao.bookList.Count;
                }
                else if (_comboBoxCourse.idxCombo == 1)
                {
                    _topicItem.topicCnt = 0;

                    foreach (var _series in _topicDao.bookList)
                    {
                        if (_series.courseName.ToLower().Equals("pogo"))
                        {
                            _tempBookList.Add(_series);
                            _topicItem.topicCnt++;
                        }
                    }
                }
                else if (_comboBoxCourse.idxCombo == 2)
                {
                    _topicItem.topicCnt = 0;

                    foreach (var _series in _topicDao.bookList)
                    {
                        if (_series.courseName.ToLower().Equals("bullfrog"))
                        {
                            _tempBookList.Add(_series);
                            _topicItem.topicCnt++;
                        }
                    }
                }

                _topicItem.textTopicCnt.text = _topicItem.topicCnt.ToString();
                _totalCnt += _topicItem.topicCnt;
            }
            else
            {
                // _keyword is already lower-case from SearchItem, so only the book fields are
                // lowered before Contains. The match uses series name, title or ISBN.
                if (_comboBoxCourse.idxCombo == 0)
                {
                    foreach (var _series in _topicDao.bookList)
                    {
                        if (_series.seriesName.ToLower().Contains(_keyword) || _series.title.ToLower().Contains(_keyword) || _series.isbn.ToLower().Contains(_keyword))
                        {
                            _tempBookList.Add(_series);
                            topicCnt++;
                        }
                    }
                }
                else if (_comboBoxCourse.idxCombo == 1)
                {
                    foreach (var _series in _topicDao.bookList)
                    {
                        if (_series.courseName.ToLower().Equals("pogo"))
                        {
                            if (_series.seriesName.ToLower().Contains(_keyword) || _series.title.ToLower().Contains(_keyword) || _series.isbn.ToLower().Contains(_keyword))
                            {
                                _tempBookList.Add(_series);
                                topicCnt++;
                            }
                        }
                    }
                }
                else if (_comboBoxCourse.idxCombo == 2)
                {
                    foreach (var _series in _topicDao.bookList)
                    {
                        if (_series.courseName.ToLower().Equals("bullfrog"))
                        {
                            if (_series.seriesName.ToLower().Contains(_keyword) || _series.title.ToLower().Contains(_keyword) || _series.isbn.ToLower().Contains(_keyword))
                            {
                                _tempBookList.Add(_series);
                                topicCnt++;
                            }
                        }
                    }
                }

                _topicItem.topicCnt = topicCnt;
                _topicItem.textTopicCnt.text = _topicItem.topicCnt.ToString();
                _totalCnt += topicCnt;
            }

            _topicItem.GetComponent<Button>().onClick.RemoveAllListeners();
            _topicItem.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_studycommon_sfx_tab");
                _frameSeriesListNew.scrollRect.verticalNormalizedPosition = 0;
                // seriesIdx is a fresh copy in each iteration, so each tab selects its own index.
                // Storing it in indexTopic restores the tab the next time the screen opens.
                _topicIdx = seriesIdx;
                _frameTopics.SelectItem(_topicIdx);
                AppManager.Instance.indexTopic = _topicIdx;
                SearchItem(_keyword);
            });

            topicIdx++;
        }

        _frameTopics.PlayAnim(-1);

        // The all-topics tab shows the sum of all badges. Unlike topic tabs, it does not write
        // indexTopic, so the last remembered topic stays in AppManager.
        var _topicItemAll = _frameTopics.topics[0];
        _topicItemAll.textTopicName.text = "All Topics";
        _topicItemAll.textTopicCnt.transform.parent.gameObject.SetActive(true);
        _topicItemAll.topicCnt = _totalCnt;
        _topicItemAll.textTopicCnt.text = _topicItemAll.topicCnt.ToString();
        _topicItemAll.GetComponent<Button>().onClick.RemoveAllListeners();
        _topicItemAll.GetComponent<Button>().onClick.AddListener(() =>
        {
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_tab");
            _frameSeriesListNew.scrollRect.verticalNormalizedPosition = 0;
            _topicIdx = 0;
            _frameTopics.SelectItem(_topicIdx);
            SearchItem(_keyword);
        });
    }

    private void Start()
    {
        // Shows the left fade once the tab strip has scrolled past 0.01 and the right fade until
        // it reaches 0.99, so at either end only the opposite fade is visible.
        _frameTopics.GetComponent<ScrollRect>().onValueChanged.AddListener(pos =>
        {
            _frameTopics.objFadeLeft.SetActive(pos.x > 0.01f);
            _frameTopics.objFadeRight.SetActive(pos.x < 0.99f);
        });

        // The screen starts on all courses. Because idxCombo is set to 0 here, only the first
        // branch below runs.
        _comboBoxCourse.idxCombo = 0;

        // All tabs start hidden. SetTopicItems_LoopScroll activates only the ones that have a
        // topic.
        foreach (var topic in _frameTopics.topics)
        {
            topic.gameObject.SetActive(false);
        }

        _seriesList.Clear();
        _topicList.Clear();

        if (_comboBoxCourse.idxCombo == 0)
        {
            foreach (var _courseDao in AppManager.Instance.courseList)
            {
                foreach (var _seriesDao in _courseDao.seriesList)
                {
                    _seriesList.Add(_seriesDao);
                }
            }

            foreach (var _topicDao in AppManager.Instance.topicList)
            {
                _topicList.Add(_topicDao);
            }
        }
        else
        {
            foreach (var _courseDao in AppManager.Instance.courseList)
            {
                if (_courseDao.name.ToLower().Equals(_courseName.ToLower()))
                {
                    foreach (var _seriesDao in _courseDao.seriesList)
                    {
                        _seriesList.Add(_seriesDao);
                    }

                    break;
                }
            }

            foreach (var _topicDao in AppManager.Instance.topicList)
            {
                var _tempTopicDao = new TopicDao();
                _tempTopicDao.bookList = new List<BookItemDao>();

                foreach (var _bookDao in _topicDao.bookList)
                {
                    if (_bookDao.courseName.ToLower().Equals(_courseName.ToLower()))
                    {
                        _tempTopicDao.bookList.Add(_bookDao);
                    }
                }

                _topicList.Add(_tempTopicDao);
            }
        }
    }

    private void OnEnable()
    {
        // The input is cleared on every enable, even while AppManager is still loading. Until
        // loading is complete, no request is sent.
        _frameInputField.inputField.text = "";

        if (!AppManager.Instance.bIsLoadingComplete)
        {
            return;
        }

        AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in");
        AppManager.Instance.EnableSpinnerUI(true);
        AppManager.Instance.EnableMenuUI(true);
        AppManager.Instance.SetCurrentScreen(type);

        // Forces a generation-0 collection and unloads unused assets before the screen's data is
        // requested.
        System.GC.Collect(0, System.GCCollectionMode.Forced);
        Resources.UnloadUnusedAssets();

        _bIsBookLoading = true;

        // The screen is filled only when OnResponseSearch receives a successful result.
        RequestSearch_LoopScroll();
    }

    private void OnDisable()
    {
        // Removes the listeners OnResponseSearch adds, since they are bound again on the next
        // response. Course item and topic tab listeners stay until they are next rebound.
        StopAllCoroutines();

        foreach (var topic in _frameTopics.topics)
        {
            topic.SetToggleOnOff(false);
        }

        _comboBoxCourse.objDimmed.GetComponent<Button>().onClick.RemoveAllListeners();
        _comboBoxCourse.objSelectedItem.GetComponent<Button>().onClick.RemoveAllListeners();

        _frameInputField.inputField.onValueChanged.RemoveAllListeners();
        _frameInputField.inputField.onEndEdit.RemoveAllListeners();
        _frameInputField.btnSearch.onClick.RemoveAllListeners();
    }
}
