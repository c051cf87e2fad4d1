/*
 * Shows the user's saved vocabulary for the current course, filters it by book through a dropdown,
 * and deletes checked words. OnEnable clears state and calls RequestMyVocabulary. Its success
 * handler fills _originWordList with every word of the course and _tempWordList with the shown
 * subset, binds the list view, wires the delete button and builds the dropdown through
 * ComboBoxTitle. Picking a dropdown entry runs ShowBookWord, which rebuilds _tempWordList from
 * _originWordList; for that reason check marks are written back to the origin list by idx whenever
 * the list view reports a change. Dropdown entries come from a pooled item list that AddItem and
 * CoAddItem grow on demand, guarded by bIsBookLoading so only one load runs at a time.
 */
using Lorleria;
using Lorleria.Common;
using Lorleria.Http;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Linq;
using Lorleria.Vocabulary;

/// <summary>
/// 나의 단어장 화면
/// </summary>
public class VocabularyScript : MonoBehaviour
{
    [SerializeField] private FrameWordList frameWordList;
    [SerializeField] private GameObject goNoWordList;
    [SerializeField] private Button btnDelete;
    [SerializeField] private ComboBox comboBoxTitle;
    [SerializeField] private ScrollRect scrollRectComboBox;
    /// <summary>
    /// Position of the chosen entry in _bookNameList; 0 is the "All" entry, which shows every word.
    /// </summary>
    [SerializeField] private int idxBook = 0;  

    /// <summary>
    /// Words currently shown; this same list object is handed to frameWordList, so clearing or
    /// refilling it changes what the list view draws.
    /// </summary>
    [SerializeField]
    private List<BookWordDao> _tempWordList = new List<BookWordDao>();

    /// <summary>
    /// Every word of the current course as received from the server, kept so any filter can be
    /// rebuilt; deleted words are removed from both lists.
    /// </summary>
    [SerializeField]
    private List<BookWordDao> _originWordList = new List<BookWordDao>();

    private Color _colorEnableBtn = Extention.hexToColor("#445BCE");
    private Color _colorDisableBtn = Extention.hexToColor("#636363");

    /// <summary>
    /// Dropdown labels: "All" at index 0, then each distinct book name in the order it first
    /// appears among the words.
    /// </summary>
    [SerializeField]
    private List<string> _bookNameList = new List<string>();

    /// <summary>
    /// True while CoAddItem is adding dropdown entries; it blocks a second coroutine and the
    /// scroll-triggered load.
    /// </summary>
    private bool bIsBookLoading = false;
    /// <summary>
    /// Resets the screen on each enable and turns the spinner on before the request; both request
    /// handlers turn it off.
    /// </summary>
    public void OnEnable()
    {
        AppManager.Instance.EnableSpinnerUI(true);

        Debug.Log("VocabularyScript OnEnable");
        _tempWordList.Clear();
        _originWordList.Clear();
        idxBook = 0;
        comboBoxTitle.idxCombo = 0;

        RequestMyVocabulary();

        EnableDeleteButton(false);

        // Runs when the list view reports a check change: it copies the check state to the origin
        // entry with the same idx, then enables delete only if any shown word is checked.
        frameWordList.onChangeSelectItme = (word) =>
        {
            foreach (var origin in _originWordList)
            {
                if (origin.idx.Equals(word.idx))
                {
                    origin.bIsCheck = word.bIsCheck;
                }
            }

            int cnt = 0;
            foreach (var myWord in _tempWordList)
            {
                if (myWord.bIsCheck)
                {
                    cnt++;
                }
            }

            bool isEmpty = _tempWordList.Count == 0;
            goNoWordList.SetActive(isEmpty);
            EnableDeleteButton(cnt != 0);
        };
    }

    /// <summary>
    /// 단어장 목록 가져오기
    /// </summary>
    public void RequestMyVocabulary()
    {
        Debug.Log("RequestMyVocabulary");
        RequestDao requestDao = new RequestDao();
        requestDao.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;
        Debug.Log($"<color=green>RequestMyVocabulary requestDao</color> : {requestDao.ToString()}");
        // On success the response is stored on RequestManager and the words are filtered to the
        // current course; a transport failure only turns the spinner off.
        Singleton<RequestManager>.Instance.doPost(Constants.urlMyVoca, requestDao, (BestHTTP.HTTPResponse res, ResponseDao responseDao) =>
        {           
            AppManager.Instance.EnableSpinnerUI(false);
            Singleton<RequestManager>.Instance.responseDao = responseDao;
            var result = responseDao.result;
            Debug.Log($"<color=green>result resultMsg </color> : {result.message}");
            Debug.Log($"<color=green>result resultCode</color> : {result.resultCode}");
            if (ResultDao.IsSucess(result))
            {
                // Falls back to an empty CourseDao when no course in AppManager matches courseIdx.
                CourseDao courseData = new CourseDao();
                foreach (var course in AppManager.Instance.courseList)
                {
                    if (course.idx == Singleton<RequestManager>.Instance.courseIdx)
                    {
                        courseData = course;
                        break;
                    }
                }

                Debug.Log($"<color=green>result IsSucess </color> : {result.message}");
                foreach (var word in responseDao.myWordList)
                {
                    // Keeps a word only if its bookIndex matches a book in any series of the
                    // course; for example, a word from book 12 stays only when some series of this
                    // course lists book 12.
                    if (courseData.seriesList.Any(_series => _series.bookList.Any(book => book.idx == word.bookIndex)))
                    {
                        // Each list gets its own new BookWordDao filled through CopyBookWordDao,
                        // so the two lists are built independently.
                        _originWordList.Add(new BookWordDao().CopyBookWordDao(word));
                        _tempWordList.Add(new BookWordDao().CopyBookWordDao(word));
                        Debug.Log($"_tempWordList add {word.word}");
                    }
                }
                
                Debug.Log($"RequestMyVocabulary urlMyVoca");
                bool isEmpty = _tempWordList.Count == 0;
                goNoWordList.SetActive(isEmpty);

                // Rebinds the recycled list: totalCount is set to the new word count before
                // RefillCells(0) rebuilds the cells, and the scroll position is reset.
                frameWordList.wordList = _tempWordList;
                frameWordList.scrollRect.totalCount = _tempWordList.Count;
                frameWordList.scrollRect.RefillCells(0);
                frameWordList.scrollRect.verticalNormalizedPosition = 0;

                // Replaced on every successful load, so a repeat enable does not stack delete
                // handlers.
                btnDelete.onClick.RemoveAllListeners();
                btnDelete.onClick.AddListener(() =>
                {
                    // Collects the idx values of the checked shown words at click time; the popup
                    // text shows how many there are.
                    List<int> wordIdxList = new List<int>();
                    AppManager.Instance.PlayEffect("sound_common_button_default_in");
                    foreach (var word in _tempWordList)
                        if (word.bIsCheck) wordIdxList.Add(word.idx);

                    PopupManager.Instance.ShowPopup(this, ePopupType.MsgPopupTwoBtn, LocalizeData.GetFormatString("popup_myVoca_delete", wordIdxList.Count), (object sender, ePopupTypeResult result) =>
                    {
                        switch (result)
                        {
                            // Only the second button deletes; the spinner stays on until this
                            // callback finishes after a successful removal, or until the request
                            // fails.
                            case ePopupTypeResult.ButtonTwoClick:
                                AppManager.Instance.EnableSpinnerUI(true);
                                RequestVocaRemove(wordIdxList, () =>
                                {
                                    // Removes every entry matching each deleted idx from both
                                    // lists, walking backwards so that a removal does not skip the
                                    // next element.
                                    for (int iii = wordIdxList.Count - 1; iii >= 0; iii--)
                                    {
                                        int wordIdx = wordIdxList[iii];
                                        for (int zzz = _tempWordList.Count - 1; zzz >= 0; zzz--)
                                        {
                                            var word = _tempWordList[zzz];
                                            if (word.idx.Equals(wordIdx))
                                            {
                                                _tempWordList.Remove(word);
                                            }
                                        }

                                        for (int zzz = _originWordList.Count - 1; zzz >= 0; zzz--)
                                        {
                                            var word = _originWordList[zzz];
                                            if (word.idx.Equals(wordIdx))
                                            {
                                                _originWordList.Remove(word);
                                            }
                                        }
                                    }

                                    // Rebinds the view to the shortened list, disables delete,
                                    // then turns the spinner off.
                                    bool isEmpty = _tempWordList.Count == 0;
                                    goNoWordList.SetActive(isEmpty);

                                    frameWordList.wordList = _tempWordList;
                                    frameWordList.scrollRect.totalCount = _tempWordList.Count;
                                    frameWordList.scrollRect.RefillCells(0);
                                    frameWordList.scrollRect.verticalNormalizedPosition = 0;
                                    EnableDeleteButton(false);
                                    AppManager.Instance.EnableSpinnerUI(false);
                                });
                                break;
                            default:
                                break;
                        }
                    });
                });
                       
                // The dropdown is built from _tempWordList, which at this point holds the whole
                // course, so every book with saved words appears.
                ComboBoxTitle();
            }
        }, (BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res) =>
        {
            AppManager.Instance.EnableSpinnerUI(false);
            
        });
    }

    /// <summary>
    /// 단어장 조회
    /// </summary>
    public void RequestMyVocabularyBook(int bookIdx)
    {
        // Posts one book index and stores the response on RequestManager; on success it only logs,
        // and the error handler does nothing.
        RequestDao requestDao = new RequestDao();
        requestDao.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;
        requestDao.vocabulary = new RequestVocaDao();
        requestDao.vocabulary.bookIndex = bookIdx;
        Debug.Log($"<color=green>RequestMyVocabulary requestDao</color> : {requestDao.ToString()}");
        Singleton<RequestManager>.Instance.doPost(Constants.urlVocaBook, requestDao, (BestHTTP.HTTPResponse res, ResponseDao responseDao) =>
        {
            Singleton<RequestManager>.Instance.responseDao = responseDao;
            var result = responseDao.result;
            Debug.Log($"<color=green>result resultMsg </color> : {result.message}");
            Debug.Log($"<color=green>result resultCode</color> : {result.resultCode}");
            if (ResultDao.IsSucess(result))
            {
                Debug.Log($"<color=green>result IsSucess </color> : {result.message}");
            }
        }, (BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res) =>
        {

        });       
    }

    /// <summary>
    /// 단어장 단어 삭제
    /// </summary>
    public void RequestVocaRemove(List<int> wordIdxList, CallbackEmptyParam _callback = null)
    {
        // Posts the idx list for deletion. _callback runs only on a successful result and must
        // then turn the spinner off itself; a failed result or a transport error turns it off
        // here.
        RequestDao requestDao = new RequestDao();
        requestDao.accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;
        requestDao.vocabulary = new RequestVocaDao();       
        requestDao.vocabulary.idxList = wordIdxList;
        Singleton<RequestManager>.Instance.doPost(Constants.urlVocaRemove, requestDao, (BestHTTP.HTTPResponse res, ResponseDao responseDao) =>
        {           
            var result = responseDao.result;
            Debug.Log($"<color=green>result resultMsg </color> : {result.message}");
            Debug.Log($"<color=green>result resultCode</color> : {result.resultCode}");
            if (ResultDao.IsSucess(result))
            {
                if(_callback != null)
                {
                    _callback();
                }
            }
            else
            {
                AppManager.Instance.EnableSpinnerUI(false);
            }
        }, (BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res) =>
        {
            AppManager.Instance.EnableSpinnerUI(false);

        });
    }

    /// <summary>
    /// Besides setting interactable, tints the first two children of the button's first child, an
    /// Image and a TextMeshPro label, with the enabled or disabled color.
    /// </summary>
    private void EnableDeleteButton(bool enable)
    {
        btnDelete.interactable = enable;
        btnDelete.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = enable ? _colorEnableBtn : _colorDisableBtn;
        btnDelete.transform.GetChild(0).GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().color = enable ? _colorEnableBtn : _colorDisableBtn;
    }

    /// <summary>
    /// Rebuilds the book names and wires the dropdown. _bIsShowComboBox is a local captured by both
    /// the dimmed-background handler and the header handler, so they share one open/closed state,
    /// and each call starts a fresh one.
    /// </summary>
    private void ComboBoxTitle()
    {
        idxBook = 0;
        bool _bIsShowComboBox = false;
        _bookNameList.Clear();
        _bookNameList.Add("All");
        comboBoxTitle.objSelectedItem.transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text = "All";
        // Names are de-duplicated in first-seen order; for words from books A, B, A the list
        // becomes All, A, B.
        foreach (var book in _tempWordList)
            if (!_bookNameList.Contains(book.bookName))
                _bookNameList.Add(book.bookName);

        comboBoxTitle.itemContainer.SetActive(true);

        _bIsShowComboBox = false;
        // A click on the dim layer closes the dropdown, flips the arrows and hides the list.
        comboBoxTitle.objDimmed.GetComponent<Button>().onClick.RemoveAllListeners();
        comboBoxTitle.objDimmed.GetComponent<Button>().onClick.AddListener((() =>
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_close");
            _bIsShowComboBox = false;
            comboBoxTitle.objArrowDown.SetActive(!_bIsShowComboBox);
            comboBoxTitle.objArrowUp.SetActive(_bIsShowComboBox);
            comboBoxTitle.objDimmed.SetActive(_bIsShowComboBox);
            scrollRectComboBox.gameObject.SetActive(_bIsShowComboBox);
        }));

        comboBoxTitle.objSelectedItem.GetComponent<Button>().onClick.RemoveAllListeners();
        // The header toggles the dropdown. On opening, it makes sure entries exist a few rows past
        // the current choice, rewires each entry and highlights the chosen one.
        comboBoxTitle.objSelectedItem.GetComponent<Button>().onClick.AddListener(() =>
        {
            comboBoxTitle.idxCombo = idxBook;
            _bIsShowComboBox = !_bIsShowComboBox;
            AppManager.Instance.PlayEffect(_bIsShowComboBox ? "sound_common_button_default_in" : "sound_common_button_default_close");
            comboBoxTitle.objArrowDown.SetActive(!_bIsShowComboBox);
            comboBoxTitle.objArrowUp.SetActive(_bIsShowComboBox);
            comboBoxTitle.objDimmed.SetActive(_bIsShowComboBox);
            scrollRectComboBox.gameObject.SetActive(_bIsShowComboBox);

            if (_bIsShowComboBox)
            {
                // Five rows past the current index must exist; with idxCombo 8 and 10 items, 13 >
                // 10, so AddItem is asked for 8 - 10 + 5 = 3 more, and the rewiring then runs in
                // its callback.
                if (comboBoxTitle.idxCombo + 5 > comboBoxTitle.items.Count)
                {
                    int cnt = comboBoxTitle.idxCombo - comboBoxTitle.items.Count + 5;
                    AddItem(cnt, () =>
                    {
                        for (int i = 0; i < comboBoxTitle.items.Count; i++)
                        {
                            // _idx is copied per iteration, so each entry's click selects its own
                            // index rather than the loop's final value.
                            int _idx = i;
                            comboBoxTitle.items[i].GetComponent<Button>().onClick.RemoveAllListeners();
                            comboBoxTitle.items[i].GetComponent<Button>().onClick.AddListener(() =>
                            {
                                AppManager.Instance.PlayEffect("sound_common_button_default_close");
                                comboBoxTitle.idxCombo = _idx;
                                idxBook = comboBoxTitle.idxCombo;
                                ShowBookWord(idxBook);
                                _bIsShowComboBox = false;
                                comboBoxTitle.objArrowDown.SetActive(!_bIsShowComboBox);
                                comboBoxTitle.objArrowUp.SetActive(_bIsShowComboBox);
                                scrollRectComboBox.gameObject.SetActive(_bIsShowComboBox);
                                comboBoxTitle.objDimmed.SetActive(_bIsShowComboBox);
                            });

                            // The first child of an entry is its selection mark, active only on
                            // the chosen entry.
                            comboBoxTitle.items[i].transform.GetChild(0).gameObject.SetActive(comboBoxTitle.idxCombo == _idx);
                        }

                        // The first five entries keep the list at the top. Beyond that the
                        // position is 1 - (idx + 3) / count, so with idx 7 and 20 items it is 1 -
                        // 10/20 = 0.5.
                        if (comboBoxTitle.idxCombo < 5)
                            scrollRectComboBox.verticalNormalizedPosition = 1;
                        else
                        {
                            float value = (comboBoxTitle.idxCombo + 3) / (float)comboBoxTitle.items.Count;
                            scrollRectComboBox.verticalNormalizedPosition = 1 - value;
                        }
                    });
                }
                else
                {
                    for (int i = 0; i < comboBoxTitle.items.Count; i++)
                    {
                        int _idx = i;
                        comboBoxTitle.items[i].GetComponent<Button>().onClick.RemoveAllListeners();
                        comboBoxTitle.items[i].GetComponent<Button>().onClick.AddListener(() =>
                        {
                            AppManager.Instance.PlayEffect("sound_common_button_default_close");
                            comboBoxTitle.idxCombo = _idx;
                            idxBook = comboBoxTitle.idxCombo;
                            ShowBookWord(idxBook);
                            _bIsShowComboBox = false;
                            comboBoxTitle.objArrowDown.SetActive(!_bIsShowComboBox);
                            comboBoxTitle.objArrowUp.SetActive(_bIsShowComboBox);
                            scrollRectComboBox.gameObject.SetActive(_bIsShowComboBox);
                            comboBoxTitle.objDimmed.SetActive(_bIsShowComboBox);
                        });

                        comboBoxTitle.items[i].transform.GetChild(0).gameObject.SetActive(comboBoxTitle.idxCombo == _idx);
                    }

                    if (comboBoxTitle.idxCombo < 5) scrollRectComboBox.verticalNormalizedPosition = 1;
                    else
                    {
                        float value = (comboBoxTitle.idxCombo + 3) / (float)comboBoxTitle.items.Count;
                        scrollRectComboBox.verticalNormalizedPosition = 1 - value;
                    }
                }
            }
        });

        scrollRectComboBox.onValueChanged.RemoveAllListeners();
        // Dragging past the bottom of the list (y below 0) loads 20 more entries, unless a load is
        // already running.
        scrollRectComboBox.onValueChanged.AddListener(_pos =>
        {
            if (bIsBookLoading) return;
            if (_pos.y < 0f)
                AddItem(20, null);
        });

        // idxBook was just reset to 0, so this runs whenever at least one pooled item exists:
        // entries up to the name count get a label and are shown, and the rest are hidden.
        if (idxBook < comboBoxTitle.items.Count)
        {
            for (int i = 0; i < comboBoxTitle.items.Count; i++)
            {
                if (i < _bookNameList.Count)
                {
                    comboBoxTitle.items[i].SetActive(true);
                    comboBoxTitle.items[i].GetComponent<Lorleria.DiagramShow.ComboItem>().textItem.text = _bookNameList[i] ?? "";
                }
                else
                {
                    comboBoxTitle.items[i].SetActive(false);
                }
            }
        }

        // The list is made visible through its CanvasGroup, but its object starts inactive, so the
        // dropdown stays closed until the header is clicked.
        scrollRectComboBox.GetComponent<CanvasGroup>().alpha = 1;
        scrollRectComboBox.gameObject.SetActive(false);
    }

    /// <summary>
    /// Index 0 shows every word; any other index keeps only words whose bookName equals that label.
    /// Delete is enabled when any kept word is checked in _originWordList, so marks made under one
    /// filter survive a filter change.
    /// </summary>
    private void ShowBookWord(int indexBook)
    {
        string bookName = _bookNameList[indexBook];      
        _tempWordList.Clear();
        int checkCnt = 0;
        foreach (var word in _originWordList)
        {
            if (indexBook == 0 || (word.bookName.Equals(bookName)))
            {
                _tempWordList.Add(new BookWordDao().CopyBookWordDao(word));
                Debug.Log($"_tempWordList add {word.word}");
                if (word.bIsCheck) checkCnt++;
            }
        }

        bool isEmpty = _tempWordList.Count == 0;
        goNoWordList.SetActive(isEmpty);

        frameWordList.wordList = _tempWordList;
        frameWordList.scrollRect.totalCount = _tempWordList.Count;
        frameWordList.scrollRect.RefillCells(0);
        frameWordList.scrollRect.verticalNormalizedPosition = 0;
        comboBoxTitle.objSelectedItem.transform.GetChild(0).GetComponent<TMPro.TextMeshProUGUI>().text = bookName;
        EnableDeleteButton(checkCnt != 0);
    }

    /// <summary>
    /// Counts the active entries; if they already cover every book name, the callback runs at once
    /// with no spinner or coroutine. Otherwise the spinner goes on and CoAddItem does the work.
    /// </summary>
    private void AddItem(int _addBook, Action _OnComplete)
    {
        Debug.Log($"AddItem {_addBook}");
        int _curCnt = 0;
        foreach (var _item in comboBoxTitle.items) if (_item.gameObject.activeSelf) _curCnt++;

        if (_curCnt >= _bookNameList.Count)
        {
            _OnComplete?.Invoke();
            return;
        }

        AppManager.Instance.EnableSpinnerUI(true);
        StartCoroutine(CoAddItem(_addBook, _OnComplete));
    }

    /// <summary>
    /// Fills entries from the first uncovered one up to _addBook more, capped at the name count,
    /// and creates items from the prefab when the pool runs out. _curCnt is the smaller of the
    /// pooled item count and the name count; for 10 items, 14 names and _addBook 20, it is 10,
    /// maxCnt is 14, and four new items are created.
    /// </summary>
    IEnumerator CoAddItem(int _addBook, Action _OnComplete)
    {
        // Returns at once if a load is running; the flag is set here and cleared only after
        // _OnComplete.
        if (bIsBookLoading) yield break;

        bIsBookLoading = true;
        int _curCnt = 0;
        foreach (var _item in comboBoxTitle.items)
            if (_curCnt < _bookNameList.Count)
                _curCnt++;

        int maxCnt = _curCnt + _addBook;
        if (maxCnt > _bookNameList.Count) maxCnt = _bookNameList.Count;

        int _cntItem = _curCnt;
        Debug.Log($"CoAddItem _curCnt {_curCnt} _addBook {_addBook} maxCnt {maxCnt} ");

        for (int i = _curCnt; i < maxCnt; i++)
        {
            if (i > comboBoxTitle.items.Count - 1)
            {
                // New entries are parented to the item container with zeroed position and unit
                // scale, then added to the pool so later indexing finds them.
                var item = Instantiate(comboBoxTitle.prefabItem, comboBoxTitle.itemContainer.transform);
                item.transform.localPosition = Vector3.zero;
                item.transform.localScale = Vector3.one;
                item.SetActive(true);
                comboBoxTitle.items.Add(item);


                while (i < comboBoxTitle.items.Count - 1) yield return null;
            }

            comboBoxTitle.items[i].SetActive(true);
            comboBoxTitle.items[i].GetComponent<Lorleria.DiagramShow.ComboItem>().textItem.text = _bookNameList[i] ?? "";

            // Each entry's click selects its index, refreshes the words through ShowBookWord and
            // closes the dropdown.
            int _idx = i;
            comboBoxTitle.items[i].GetComponent<Button>().onClick.RemoveAllListeners();
            comboBoxTitle.items[i].GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_close");
                comboBoxTitle.idxCombo = _idx;
                idxBook = comboBoxTitle.idxCombo;
                ShowBookWord(idxBook);
                bool _bIsShowComboBox = false;
                comboBoxTitle.objArrowDown.SetActive(!_bIsShowComboBox);
                comboBoxTitle.objArrowUp.SetActive(_bIsShowComboBox);
                scrollRectComboBox.gameObject.SetActive(_bIsShowComboBox);
                comboBoxTitle.objDimmed.SetActive(_bIsShowComboBox);
            });

            comboBoxTitle.items[i].transform.GetChild(0).gameObject.SetActive(comboBoxTitle.idxCombo == _idx);

            _cntItem++;
            if (i >= maxCnt) break;
        }

        // After one frame, active pooled entries past the filled range are hidden and moved to the
        // end of the container, so unused entries do not show below the names.
        yield return null;
        for (int i = _cntItem; i < comboBoxTitle.items.Count; i++)
        {
            if (comboBoxTitle.items[i].gameObject.activeSelf)
            {
                comboBoxTitle.items[i].transform.SetAsLastSibling();
                comboBoxTitle.items[i].gameObject.SetActive(false);
            }
        }

        // The callback runs before the flag is cleared and the spinner is turned off.
        _OnComplete?.Invoke();
        bIsBookLoading = false;
        AppManager.Instance.EnableSpinnerUI(false);
    }
}
