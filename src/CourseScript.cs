/*
 * Builds a course screen from the app's book list. It groups books into two fixed courses by
 * case-insensitive course name, merges server course data into them, and fills the course tabs,
 * the sorting sub-tabs and a recycled scroll list. Start waits for AppManager loading and builds
 * courseList. OnEnable resets the panels, wires the open and close buttons and calls
 * RequestCourse. Its success callback copies server fields into courseList, splits each course's
 * books into per-tab lists and selects a tab, which SetCourse and SetCourseItem then display.
 * RequestBookLike posts a favorite flag and rebuilds the favorite list of the selected tab.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Lorleria;
using Lorleria.Course;
using Lorleria.Http;
using System;

public class CourseScript : MonoBehaviour
{
    /// <summary>
    /// Passed to AppManager.SetCurrentScreen each time the screen is enabled.
    /// </summary>
    public eScreenType type = eScreenType.BookCourse;

    [SerializeField] private FrameTabBtns frameTabBtn;
    [SerializeField] private FrameTabBtns frameTabBtnSorting;
    [SerializeField] private FrameTicketInfo frameTicket;

    [SerializeField] private Button btnMyVoca;
    [SerializeField] private Button btnCloseMyVoca;
    [SerializeField] private Button btnMyDiagram;
    [SerializeField] private Button btnCloseMyDiagram;

    [SerializeField] private GameObject objMyDiagram;
    [SerializeField] private GameObject objCourse;
    [SerializeField] GameObject objMyVoca;

    [SerializeField] private Sprite[] _spritesBtnDiagram;
    /// <summary>
    /// Index of the chosen course tab, or -1 for none. The same index is used for both courseList
    /// and frameTabBtn.tabBtns, so the tab buttons must be in the same order as courseList.
    /// </summary>
    [SerializeField] private int selectedTabIdx = -1;
    [SerializeField] private int selectedSortingTabIdx = -1;

    /// <summary>
    /// Both are saved after a successful course request. OnEnable compares saveAccountId with the
    /// logged-in account to detect an account change.
    /// </summary>
    private string saveAccessKey = "";
    private string saveAccountId = "";
    private List<CourseListDao> courseList = new List<CourseListDao>();

    private bool bIsAddLoading;
    private float screenHeight;
    [SerializeField] private bool bIsBookLoading = true;
    /// <summary>
    /// Holds the same list object that SetCourseItem received, not a copy. Writes to tempSelected
    /// therefore change the books held by the TabBtn lists.
    /// </summary>
    [SerializeField] private List<BookItemDao> curBooks = new List<BookItemDao>();
    private int startBookIdx;
    private int preStartBookCount;

    [SerializeField] private FrameCourseList frameCourseList = null;

    public bool bIsFirstSetting = true;

    /// <summary>
    /// Polls once per frame until AppManager reports loading complete, because it reads
    /// AppManager.Instance.bookList.
    /// </summary>
    IEnumerator Start()
    {
        while (!AppManager.Instance.bIsLoadingComplete)
        {
            yield return null;
        }


        // courseList is rebuilt with exactly two entries, pogo first and bullfrog second.
        // RequestCourse pairs entry i with tab button i.
        courseList.Clear();
        CourseListDao pogoCourse = new CourseListDao();
        pogoCourse.myBooklist = new List<BookItemDao>();

        CourseListDao bullfrogCourse = new CourseListDao();
        bullfrogCourse.myBooklist = new List<BookItemDao>();

        foreach (BookItemDao book in AppManager.Instance.bookList)
        {
            // The course name comes from the first matching book and keeps that book's casing; it
            // is later shown on the tab button. Each matching book is added as a new BookItemDao
            // filled by CopySimpleBookItemDao, not as the object from AppManager.bookList.
            if (book.courseName.ToLower().Equals("pogo"))
            {
                if (string.IsNullOrEmpty(pogoCourse.name))
                {
                    pogoCourse.name = book.courseName;
                }
                var newBook = new BookItemDao();
                newBook.CopySimpleBookItemDao(book);
                pogoCourse.myBooklist.Add(newBook);
            }
            else if (book.courseName.ToLower().Equals("bullfrog"))
            {
                if (string.IsNullOrEmpty(bullfrogCourse.name))
                {
                    bullfrogCourse.name = book.courseName;
                }
                var newBook = new BookItemDao();
                newBook.CopySimpleBookItemDao(book);
                bullfrogCourse.myBooklist.Add(newBook);
            }
        }

        // Sorts by seq ascending, so seq 3, 1, 2 becomes 1, 2, 3. SetCourseItem's two-column
        // pairing relies on this order.
        pogoCourse.myBooklist.Sort((book1, book2) => book1.seq.CompareTo(book2.seq));
        bullfrogCourse.myBooklist.Sort((book1, book2) => book1.seq.CompareTo(book2.seq));

        courseList.Add(pogoCourse);
        courseList.Add(bullfrogCourse);
    }

    /// <summary>
    /// Does nothing while loading is incomplete. Otherwise it shows the course panel, hides the
    /// diagram and vocabulary panels, and starts a fresh course request.
    /// </summary>
    private void OnEnable()
    {
        if (!AppManager.Instance.bIsLoadingComplete)
        {
            return;
        }

        bIsBookLoading = true;

        objCourse.SetActive(true);
        objMyDiagram.SetActive(false);
        objMyVoca.SetActive(false);
        // When a different account has logged in since the last successful request, the tab
        // selection is cleared and the scroll list emptied before new data arrives. The check is
        // skipped while saveAccountId is still empty.
        if (!string.IsNullOrEmpty(saveAccountId) && !saveAccountId.Equals(RequestManager.Instance.responseLoginDao.account.id))
        {
            selectedTabIdx = -1;
            frameCourseList.scrollRect.verticalNormalizedPosition = 0;
            frameCourseList.curBooks.Clear();
            frameCourseList.scrollRect.totalCount = 0;
            frameCourseList.scrollRect.RefillCells();
        }
        AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in");
        // The spinner is turned off again in both the success and the failure callback of
        // RequestCourse.
        AppManager.Instance.EnableSpinnerUI(true);
        AppManager.Instance.SetCurrentScreen(type);
        AppManager.Instance.EnableMenuUI(true);
        RequestCourse();

        // Listeners are removed before being added so that repeated enables do not stack duplicate
        // handlers.
        btnMyDiagram.onClick.RemoveAllListeners();
        btnMyDiagram.onClick.AddListener(() =>
        {
            // Needs selectedTabIdx to be a valid index; it is set by a successful RequestCourse.
            // The diagram panel opens only when the selected course has at least one complete
            // book.
            if (frameTabBtn.tabBtns[selectedTabIdx].completeBooks.Count > 0)
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_in");

                objCourse.SetActive(false);
                objMyDiagram.SetActive(true);
                AppManager.Instance.EnableMenuUI(false);
            }
            else
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_close");
                AppManager.Instance.ShowToast("There are no completed Diagrams.");
            }
        });

        btnCloseMyDiagram.onClick.RemoveAllListeners();
        btnCloseMyDiagram.onClick.AddListener(() =>
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_close");

            objCourse.SetActive(true);
            objMyDiagram.SetActive(false);
            AppManager.Instance.EnableMenuUI(true);
        });

        btnMyVoca.onClick.RemoveAllListeners();
        btnMyVoca.onClick.AddListener(() =>
        {
            Debug.Log("btnMyVoca onClick");
            AppManager.Instance.PlayEffect("sound_common_button_default_in");
            objCourse.SetActive(false);
            objMyVoca.SetActive(true);
            AppManager.Instance.EnableMenuUI(false);
        });

        btnCloseMyVoca.onClick.RemoveAllListeners();
        btnCloseMyVoca.onClick.AddListener(() =>
        {
            AppManager.Instance.PlayEffect("sound_common_button_default_close");

            objCourse.SetActive(true);
            objMyVoca.SetActive(false);

            AppManager.Instance.EnableMenuUI(true);
        });
    }

    /// <summary>
    /// Stores the course idx on RequestManager and sets the ticket period text, using a zeroed
    /// placeholder when the course has no books. It then shows the list chosen by the tab's saved
    /// idxSubTab and rebinds the sorting tabs to this TabBtn.
    /// </summary>
    private void SetCourse(CourseListDao _course, TabBtn _curTabBtn)
    {
        RequestManager.Instance.courseIdx = _course.idx;
        int _idxSorting = _curTabBtn.idxSubTab;
        bIsBookLoading = true;

        frameTicket.textTicketPeriod.text = _course.myBooklist.Count == 0 ? "00.00.00 ~ 00.00.00" : string.Format("{0} ~ {1}", _course.startDate, _course.endDate);
        // Sub-tab mapping: -1 shows all books, 0 before, 1 continue, 2 complete, 3 favorite. Any
        // other value leaves the displayed list unchanged.
        if (_idxSorting == -1)
        {
            SetCourseItem(_curTabBtn.books);
        }
        else
            if (_idxSorting == 0)
        {
            SetCourseItem(_curTabBtn.beforeBooks);
        }
        else
             if (_idxSorting == 1)
        {
            SetCourseItem(_curTabBtn.continueBooks);
        }
        else
             if (_idxSorting == 2)
        {
            SetCourseItem(_curTabBtn.completeBooks);
        }
        else
             if (_idxSorting == 3)
        {
            SetCourseItem(_curTabBtn.favoriteBooks);
        }


        // The listeners capture _curTabBtn, so clicks always act on the course last passed here.
        // _tabIdx is a per-iteration copy, because a lambda capturing i would see the loop
        // variable's final value. Sorting buttons past index 3 get an empty label and a count of
        // 0.
        for (int i = 0; i < frameTabBtnSorting.tabBtns.Length; i++)
        {
            int _tabIdx = i;
            var _subTabBtn = frameTabBtnSorting.tabBtns[_tabIdx];

            string _textBtn = "";
            int bookTotalCnt = 0;
            if (i == 0)
            {
                _textBtn = "Before";
                bookTotalCnt = _curTabBtn.beforeBooks.Count;
            }
            else
            if (i == 1)
            {
                _textBtn = "Continue";
                bookTotalCnt = _curTabBtn.continueBooks.Count;
            }
            else
            if (i == 2)
            {
                _textBtn = "Complete";
                bookTotalCnt = _curTabBtn.completeBooks.Count;
            }
            else
            if (i == 3)
            {
                _textBtn = "My Favorite";
                bookTotalCnt = _curTabBtn.favoriteBooks.Count;
            }

            foreach (var item in _subTabBtn.textBtn)
            {
                item.text = _textBtn;
            }

            foreach (var item in _subTabBtn.textTotalCnt)
            {
                item.text = bookTotalCnt.ToString();
            }

            _subTabBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            _subTabBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                AppManager.Instance.PlayEffect("sound_studycommon_sfx_tab");
                // Clicking the already active sorting tab turns it off. For example, with
                // idxSubTab 2, clicking tab 2 sets it to -1 and shows all books, while clicking
                // tab 1 sets it to 1 and shows continueBooks.
                if (_curTabBtn.idxSubTab != _tabIdx)
                {
                    _curTabBtn.idxSubTab = _tabIdx;
                    _idxSorting = _tabIdx;
                    frameTabBtnSorting.SetActiveBtn(_tabIdx);
                }
                else
                {
                    _curTabBtn.idxSubTab = -1;
                    _idxSorting = -1;
                    frameTabBtnSorting.SetActiveBtn(-1);
                }

                if (_idxSorting == -1)
                {
                    SetCourseItem(_curTabBtn.books);
                }
                else
                    if (_idxSorting == 0)
                {
                    SetCourseItem(_curTabBtn.beforeBooks);
                }
                else
                     if (_idxSorting == 1)
                {
                    SetCourseItem(_curTabBtn.continueBooks);
                }
                else
                     if (_idxSorting == 2)
                {
                    SetCourseItem(_curTabBtn.completeBooks);
                }
                else
                     if (_idxSorting == 3)
                {
                    SetCourseItem(_curTabBtn.favoriteBooks);
                }

            });
        }
        // Highlights the sorting tab saved for this course, or none when it is -1.
        frameTabBtnSorting.SetActiveBtn(_curTabBtn.idxSubTab);
    }

    /// <summary>
    /// Posts the login access key to Constants.urlCourse and stores the response on RequestManager.
    /// Only on success does it rebuild the per-course book lists and tab visuals. The failure
    /// callback only hides the spinner, leaving the previous lists in place.
    /// </summary>
    public void RequestCourse()
    {
        RequestDao requestDao = new RequestDao();
        requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;

        Debug.Log(string.Format("<color=green>RequestCourse requestDao</color> : {0}", requestDao.ToString()));
        RequestManager.Instance.doPost(Constants.urlCourse, requestDao,
  (res, responseDao) =>
  {
      AppManager.Instance.EnableSpinnerUI(false);
      RequestManager.Instance.responseDao = responseDao;

      ResultDao result = responseDao.result;

      Debug.Log(string.Format("<color=green>result resultMsg </color> : {0}", result.message));
      Debug.Log(string.Format("<color=green>result resultCode</color> : {0}", result.resultCode));

      if (ResultDao.IsSucess(result))
      {
          Debug.Log(string.Format("<color=green>result IsSucess </color> : {0}", result.message));

          {
              // Every course tab goes back to showing its full list after a refresh.
              selectedTabIdx = -1;
              for (int i = 0; i < frameTabBtn.tabBtns.Length; i++)
              {
                  frameTabBtn.tabBtns[i].idxSubTab = -1;

              }
              frameTabBtnSorting.SetActiveBtn(-1);

              for (int i = 0; i < courseList.Count; i++)
              {
                  int _tabIdx = i;
                  var _course = courseList[_tabIdx];

                  // Pairs the local course with the server course of the same name, ignoring case,
                  // and copies its metadata. The break stops at the first server course with that
                  // name.
                  foreach (var course in responseDao.myCourse.courseList)
                  {
                      if (course.name.ToLower().Equals(_course.name.ToLower()))
                      {
                          _course.idx = course.idx;
                          _course.current = course.current;
                          _course.startDate = course.startDate;
                          _course.endDate = course.endDate;
                          _course.totalBookCount = course.totalBookCount;
                          _course.useBookCount = course.useBookCount;

                          foreach (var serverBook in course.myBooklist)
                          {
                              // Server books are merged into local books with a matching isbn. A
                              // server book with no local match is not added. The first server
                              // book with current == 1, in tab order, chooses selectedTabIdx.
                              int sourceBookIdx = _course.myBooklist.FindIndex(book => book.isbn.Equals(serverBook.isbn));

                              if (sourceBookIdx != -1)
                              {
                                  _course.myBooklist[sourceBookIdx].CopyCourseBookItemDao(serverBook);
                              }

                              if (selectedTabIdx == -1 && serverBook.current == 1)
                              {
                                  selectedTabIdx = i;
                              }
                          }
                          break;
                      }
                  }

                  // The tab counts come from the server's useBookCount and totalBookCount, not
                  // from the size of the local list.
                  int currentCnt = _course.useBookCount;
                  int totalCnt = _course.totalBookCount;
                  TabBtn _tabBtn = frameTabBtn.tabBtns[_tabIdx];

                  foreach (var item in _tabBtn.textBtn)
                  {
                      item.text = _course.name;
                  }
                  foreach (var item in _tabBtn.textTotalCnt)
                  {
                      item.text = totalCnt.ToString();
                  }
                  foreach (var item in _tabBtn.textCurrentCnt)
                  {
                      item.text = currentCnt.ToString();
                  }

                  // Child 1 of both the active and inactive visuals is shown when the use count is
                  // zero or less.
                  _tabBtn.objDeactive.transform.GetChild(1).gameObject.SetActive(currentCnt <= 0);
                  _tabBtn.objActive.transform.GetChild(1).gameObject.SetActive(currentCnt <= 0);

                  // On click, selects this tab, restores its saved sub-tab and rebuilds the list
                  // with SetCourse.
                  _tabBtn.GetComponent<Button>().onClick.RemoveAllListeners();
                  _tabBtn.GetComponent<Button>().onClick.AddListener(() =>
                  {
                      AppManager.Instance.PlayEffect("sound_studycommon_sfx_tab");
                      selectedTabIdx = _tabIdx;
                      frameTabBtn.SetActiveBtn(selectedTabIdx);
                      frameTabBtnSorting.SetActiveBtn(frameTabBtn.tabBtns[selectedTabIdx].idxSubTab);

                      SetCourse(_course, _tabBtn);

                      // Runs after SetCourse, so on tab clicks it replaces the position computed
                      // in SetCourseItem with 0.
                      frameCourseList.scrollRect.verticalNormalizedPosition = 0;

                          bool _isComleteExist = frameTabBtn.tabBtns[selectedTabIdx].completeBooks.Count > 0;
                          // Sprite 0 and child 0 are used when the course has complete books;
                          // otherwise sprite 1 and child 1.
                          btnMyDiagram.GetComponent<Image>().overrideSprite = _isComleteExist ? _spritesBtnDiagram[0] : _spritesBtnDiagram[1];
                          btnMyDiagram.transform.GetChild(0).gameObject.SetActive(_isComleteExist);
                          btnMyDiagram.transform.GetChild(1).gameObject.SetActive(!_isComleteExist);
                  });

                  // Assigned on every pass of the loop with the same account values, then read by
                  // OnEnable.
                  saveAccessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
                  saveAccountId = RequestManager.Instance.responseLoginDao.account.id;

                  _course.beforeCnt = 0;
                  _course.continueCnt = 0;
                  _course.completeCnt = 0;
                  _course.favoriteCnt = 0;

                  // The TabBtn lists are cleared and rebuilt from the course's merged myBooklist
                  // on every response. books gets every book, but only books with use == 1 are
                  // sorted into the other lists.
                  _tabBtn.books.Clear();
                  _tabBtn.beforeBooks.Clear();
                  _tabBtn.continueBooks.Clear();
                  _tabBtn.completeBooks.Clear();
                  _tabBtn.favoriteBooks.Clear();

                  foreach (BookItemDao book in _course.myBooklist)
                  {
                      _tabBtn.books.Add(book);
                      if (book.use == 1)
                      {

                          // complete > 0 takes precedence. Otherwise status "0" goes to before,
                          // "4" to complete and any other non-empty status to continue, while a
                          // null or empty status goes to none of them. Favorites are checked
                          // separately: a book with use 1, complete 0, status "2" and like 1 lands
                          // in both continueBooks and favoriteBooks.
                          if (book.complete > 0)
                          {
                              _tabBtn.completeBooks.Add(book);
                          }
                          else if (!string.IsNullOrEmpty(book.status))
                          {
                              if (book.status.Equals("0"))
                              {
                                  _tabBtn.beforeBooks.Add(book);
                              }
                              else if (book.status.Equals("4"))
                              {
                                  _tabBtn.completeBooks.Add(book);
                              }
                              else
                              {
                                  _tabBtn.continueBooks.Add(book);
                              }

                          }

                          if (book.like == 1)
                          {
                              _tabBtn.favoriteBooks.Add(book);
                          }
                      }
                  }

                  _course.beforeCnt = _tabBtn.beforeBooks.Count;
                  _course.continueCnt = _tabBtn.continueBooks.Count;
                  _course.completeCnt = _tabBtn.completeBooks.Count;
                  _course.favoriteCnt = _tabBtn.favoriteBooks.Count;
              }

              // Falls back to the first course when no server book is marked current.
              if (selectedTabIdx == -1)
              {
                  selectedTabIdx = 0;
              }

              if (selectedTabIdx != -1)
              {
                  frameTabBtn.SetActiveBtn(selectedTabIdx);
                  SetCourse(courseList[selectedTabIdx], frameTabBtn.tabBtns[selectedTabIdx]);

                  // Sets the diagram button visuals the same way as a tab click does.
                  bool _isComleteExist = frameTabBtn.tabBtns[selectedTabIdx].completeBooks.Count > 0;
                  btnMyDiagram.GetComponent<Image>().overrideSprite = _isComleteExist ? _spritesBtnDiagram[0] : _spritesBtnDiagram[1];

                  btnMyDiagram.transform.GetChild(0).gameObject.SetActive(_isComleteExist);
                  btnMyDiagram.transform.GetChild(1).gameObject.SetActive(!_isComleteExist);
              }

          }

          // Sets each cell to half the content width, giving the two columns that SetCourseItem's
          // pairing and row math assume. This runs only on success.
          RectTransform contentRt = frameCourseList.scrollRect.content.GetComponent<RectTransform>();
          GridLayoutGroup contentGlg = frameCourseList.scrollRect.content.GetComponent<GridLayoutGroup>();
          contentGlg.cellSize = new Vector2(contentRt.rect.width / 2f, contentGlg.cellSize.y);
      }
  },
  (req, res) =>
  {
      AppManager.Instance.EnableSpinnerUI(false);
  }
);
    }

    /// <summary>
    /// Wraps the core request. After success it recolors the like icon from daoBookData.like and
    /// rebuilds the selected course's favorite list from its myBooklist. It then updates the count
    /// on sorting tab 3 and refreshes the visible list if the favorite sub-tab is active.
    /// </summary>
    public void RequestBookLike(int _bookIdx, int _likeFlag, BookItem _bookItem)
    {
        RequestBookLike(_bookIdx, _likeFlag, () =>
        {
            _bookItem.objBtnLike.transform.GetChild(0).GetComponent<Image>().color = _bookItem.daoBookData.like == 1 ? Extention.hexToColor("#EA1D24") : Extention.hexToColor("EBEBEB");

            // Assumes selectedTabIdx points to the course that holds this book.
            CourseListDao _course = courseList[selectedTabIdx];
            _course.favoriteCnt = 0;

            frameTabBtn.tabBtns[selectedTabIdx].favoriteBooks.Clear();
            foreach (BookItemDao _book in _course.myBooklist)
            {
                if (_book.like == 1)
                {
                    frameTabBtn.tabBtns[selectedTabIdx].favoriteBooks.Add(_book);
                }
            }

            _course.favoriteCnt = frameTabBtn.tabBtns[selectedTabIdx].favoriteBooks.Count;

            int bookTotalCnt = frameTabBtn.tabBtns[selectedTabIdx].favoriteBooks.Count;
            foreach (var item in frameTabBtnSorting.tabBtns[3].textTotalCnt)
            {
                item.text = bookTotalCnt.ToString();
            }

            if (frameTabBtn.tabBtns[selectedTabIdx].idxSubTab == 3)
            {
                SetCourseItem(frameTabBtn.tabBtns[selectedTabIdx].favoriteBooks);
            }

        });
    }
    /// <summary>
    /// Sends the book index and like flag to Constants.urlBookLike. _OnComplete runs only on a
    /// successful result, before the toast. The toast text follows the like value returned by the
    /// server, not _likeFlag. The failure callback only hides the spinner.
    /// </summary>
    public void RequestBookLike(int _bookIdx, int _likeFlag, Action _OnComplete = null)
    {
        AppManager.Instance.EnableSpinnerUI(true);

        Debug.Log(string.Format("RequestBookLike _likeFlag {0}", _likeFlag));
        RequestDao requestDao = new RequestDao();
        requestDao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
        requestDao.book = new RequestBookDao(_bookIdx);
        requestDao.book.like = _likeFlag;

        RequestManager.Instance.doPost(Constants.urlBookLike, requestDao,
 (res, responseDao) =>
 {
     AppManager.Instance.EnableSpinnerUI(false);

     ResultDao result = responseDao.result;

     Debug.Log(string.Format("<color=green>result resultMsg </color> : {0}", result.message));
     Debug.Log(string.Format("<color=green>result resultCode</color> : {0}", result.resultCode));

     if (ResultDao.IsSucess(result))
     {
         _OnComplete?.Invoke();
         AppManager.Instance.ShowToast(responseDao.book.like == 1 ? "Added to My Favorite" : "Removed from My Favorite");
     }
 },
 (req, res) =>
 {
     AppManager.Instance.EnableSpinnerUI(false);
 }
);
    }

    /// <summary>
    /// Shows the given list in the scroll view and scrolls toward the first book marked current ==
    /// 1. Every book's tempSelected is reset first, so only the partner marked below stays flagged.
    /// </summary>
    private void SetCourseItem(List<BookItemDao> books)
    {
        int totalBookCount = books.Count;
        curBooks = books;

        for (int i = 0; i < curBooks.Count; i++)
        {
            curBooks[i].tempSelected = 0;
        }

        // 현재 가장 가까운 책을 선택
        startBookIdx = 0;
        for (int i = 0; i < curBooks.Count; i++)
        {
            // Marks the other book in the same two-column row. For example, current at index 4
            // marks 5, current at 5 marks 4, and current at the last index with an even number has
            // no partner, so nothing is marked. With no current book, startBookIdx stays 0 and
            // nothing is marked.
            if (curBooks[i].current == 1)
            {
                startBookIdx = i;
                if (i % 2 == 0)
                {
                    if (startBookIdx + 1 < curBooks.Count)
                    {
                        curBooks[i + 1].tempSelected = 1;
                    }
                }
                else
                {
                    if (startBookIdx - 1 >= 0)
                    {
                        curBooks[i - 1].tempSelected = 1;
                    }
                }
                break;
            }
        }

        // Hands the list and count to the scroll view; RefillCells rebuilds the visible cells from
        // them.
        frameCourseList.curBooks = curBooks;
        frameCourseList.scrollRect.totalCount = totalBookCount;
        frameCourseList.scrollRect.RefillCells();

        // 스크롤 위치 이동

        int totalCnt = (totalBookCount) / 2 + (totalBookCount % 2);
        // Uses a fixed 200-unit row height regardless of the grid cell size. The number of rows is
        // count / 2 rounded up.
        int heigtPerLine = 200;
        float focusedItemIndex = ((startBookIdx) / 2) * heigtPerLine;
        float wholeContentHeight = (totalCnt) * heigtPerLine;
        float halfScreenHeight = frameCourseList.scrollRect.GetComponent<RectTransform>().rect.height;

        // The focused row's offset is divided by content height minus the scroll view's height,
        // then clamped to 0–1. For example, 9 books give 5 rows and 1000 units; startBookIdx 6 is
        // row 3, giving 600, and with a 400-unit view the result is 600 / 600 = 1. When the
        // content is shorter than the view, the divisor is negative and the result clamps to 0.
        float maxHeightToMove = wholeContentHeight - halfScreenHeight;
        float focusedItemPosition = focusedItemIndex / maxHeightToMove;
        Debug.Log(string.Format("totalCnt {0} focusedItemIndex {1} wholeContentHeight {2}", totalCnt, focusedItemIndex, wholeContentHeight));
        Debug.Log(string.Format("focusedItemPosition {0}", focusedItemPosition));
        frameCourseList.scrollRect.verticalNormalizedPosition
            = focusedItemPosition < 0 ? 0 : focusedItemPosition > 1f ? 1f : focusedItemPosition;
    }

}
