/*
 * Loads the signed-in account's calendar from the server and shows it as progress counters,
 * mission stats, one tab per course and a scrolling list of week rows. OnEnable starts
 * RequestCalendar, whose success callback fills the counters, labels and wires each tab, then
 * passes the selected course to SetCourse. SetCourse reuses pooled ScheduleItem rows, adding new
 * ones only when the list runs short, and hides rows left over from a longer course.
 * selectedTabIdx, saveAccountId and the row pool persist across enables and are reset only when a
 * different account id is seen.
 */
using DG.Tweening;
using Lorleria;
using Lorleria.Calendar;
using Lorleria.Course;
using Lorleria.Http;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CalendarScript : MonoBehaviour
{
	public eScreenType type = eScreenType.BookCourse;

	[SerializeField]
	private FrameProgressInfo frameProgressInfo;

	[SerializeField]
	private FrameMissionInfo frameMissionInfo;

	[SerializeField]
	private FrameTabBtns frameTabBtn;

	[SerializeField]
	private FrameTicketInfo frameTicket;

	[SerializeField]
	private FrameScheduleList frameScheduleList;

	/// <summary>
	/// Index of the shown course tab; -1 means none chosen yet, which lets RequestCalendar pick one
	/// automatically.
	/// </summary>
	[SerializeField]
	private int selectedTabIdx = -1;

	private string saveAccessKey = "";

	/// <summary>
	/// Id of the account whose calendar was last loaded; empty until the first successful response,
	/// so the very first enable never triggers the reset below.
	/// </summary>
	private string saveAccountId = "";

	private void OnEnable()
	{
		if (AppManager.Instance.bIsLoadingComplete)
		{
			// Account switch: drop the selection, scroll to the top and destroy every pooled row
			// so the new account's weeks are built from scratch.
			if (!string.IsNullOrEmpty(saveAccountId) && !saveAccountId.Equals(Singleton<RequestManager>.Instance.responseLoginDao.account.id))
			{
				selectedTabIdx = -1;
				frameScheduleList.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
				foreach (ScheduleItem item in frameScheduleList.items)
				{
					UnityEngine.Object.Destroy(item.gameObject);
				}
				frameScheduleList.items.Clear();
			}
			AppManager.Instance.PlayEffectNoOneShot("sound_study_map_sfx_character_in");
			AppManager.Instance.EnableSpinnerUI(enable: true);
			AppManager.Instance.SetCurrentScreen(type);
			AppManager.Instance.EnableMenuUI(b: true);
			// The request is asynchronous; the spinner enabled above is turned off in its response
			// callback.
			RequestCalendar();
			GC.Collect(0, GCCollectionMode.Forced);
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// Lays out ticket weeks first (unlocked, interactive) and then the course's own weeks (locked,
	/// dimmed), numbering them in one sequence. For example, three ticket weeks and two course
	/// weeks give rows "Week 1" to "Week 5".
	/// </summary>
	private void SetCourse(CalendarCourseDao _course, int _bookCnt)
	{
		// _bookCnt is the total book count across the ticket's weeks and is 0 when the ticket or
		// its schedule list is null. That keeps ticket from being read in that case.
		frameTicket.gameObject.SetActive(_bookCnt != 0);
		// Running row index shared by both loops, so course weeks continue after the ticket weeks.
		int num = 0;
		if (_bookCnt != 0)
		{
			frameTicket.textTicketPeriod.text = string.Format("{0} ~ {1}", _course.ticket.sdate, _course.ticket.edate);
			CalendarScheduleDao[] scheduleList = _course.ticket.scheduleList;
			foreach (CalendarScheduleDao calendarScheduleDao in scheduleList)
			{
				// Grow the pool by one row only when every existing row is already in use.
				if (num > frameScheduleList.items.Count - 1)
				{
					ScheduleItem component = UnityEngine.Object.Instantiate(frameScheduleList.prefabItem).GetComponent<ScheduleItem>();
					component.transform.SetParent(frameScheduleList.tfContent);
					component.transform.localPosition = Vector3.zero;
					component.transform.localScale = Vector3.one;
					frameScheduleList.items.Add(component);
				}
				int _scheduleIdx = num;
				ScheduleItem scheduleItem = frameScheduleList.items[_scheduleIdx];
				scheduleItem.gameObject.SetActive(value: true);
				scheduleItem.objLock.SetActive(value: false);
				scheduleItem.week.GetComponent<CanvasGroup>().alpha = 1f;
				// Sibling order must match the row index because reused rows may have been moved
				// to the end when hidden.
				scheduleItem.transform.SetSiblingIndex(_scheduleIdx);
				scheduleItem.week.textWeekNo.text = string.Format("Week {0}", _scheduleIdx + 1);
				scheduleItem.week.SetActiveWeek(calendarScheduleDao.current == 1);
				int num3 = 0;
				BookItem[] books = scheduleItem.books;
				// Each row has a fixed number of book slots; slots beyond the week's book list are
				// hidden.
				for (int j = 0; j < books.Length; j++)
				{
					BookItem _bookItem = books[j];
					if (num3 < calendarScheduleDao.bookList.Length)
					{
						_bookItem.objContainer.SetActive(value: true);
						_bookItem.daoBookData = calendarScheduleDao.bookList[num3];
						_bookItem.SetBookData(_bookItem.daoBookData);
						// Rows are reused, so old listeners are removed first to keep clicks from
						// opening several popups. _bookItem is declared inside the loop, so each
						// delegate captures its own slot.
						_bookItem.imageLoader.GetComponent<Button>().onClick.RemoveAllListeners();
						_bookItem.imageLoader.GetComponent<Button>().onClick.AddListener(delegate
						{
							AppManager.Instance.PlayEffect("sound_common_button_default_in");
							AppManager.Instance.selectedBookItemDao = _bookItem.daoBookData;
							AppManager.Instance.ShowBookDetailPopup(_b: true);
						});
					}
					else
					{
						_bookItem.objContainer.SetActive(value: false);
						_bookItem.objLock.SetActive(value: false);
						_bookItem.objComplete.SetActive(value: false);
					}
					num3++;
				}
				num++;
			}
		}
		foreach (CalendarScheduleDao calenderSchedule in _course.scheduleList)
		{
			int _scheduleIdx;
			ScheduleItem scheduleItem2;
			int num4;
			if (num > frameScheduleList.items.Count - 1)
			{
				ScheduleItem component2 = UnityEngine.Object.Instantiate(frameScheduleList.prefabItem).GetComponent<ScheduleItem>();
				component2.transform.SetParent(frameScheduleList.tfContent);
				component2.transform.localPosition = Vector3.zero;
				component2.transform.localScale = Vector3.one;
				frameScheduleList.items.Add(component2);
			}
			_scheduleIdx = num;
			scheduleItem2 = frameScheduleList.items[_scheduleIdx];
			scheduleItem2.gameObject.SetActive(value: true);
			// objLock is switched on just before, so the alpha check here and for each book always
			// yields 0.5.
			scheduleItem2.objLock.SetActive(value: true);
			scheduleItem2.week.GetComponent<CanvasGroup>().alpha = ((!scheduleItem2.objLock.activeSelf) ? 1f : 0.5f);
			scheduleItem2.transform.SetSiblingIndex(_scheduleIdx);
			scheduleItem2.week.textWeekNo.text = string.Format("Week {0}", _scheduleIdx + 1);
			scheduleItem2.week.SetActiveWeek(_bIsActive: false);
			num4 = 0;
			BookItem[] books = scheduleItem2.books;
			for (int j = 0; j < books.Length; j++)
			{
				BookItem _bookItem = books[j];
				if (num4 < calenderSchedule.bookList.Length)
				{
					_bookItem.objContainer.SetActive(value: true);
					_bookItem.objContainer.GetComponent<CanvasGroup>().alpha = ((!scheduleItem2.objLock.activeSelf) ? 1f : 0.5f);
					_bookItem.daoBookData = calenderSchedule.bookList[num4];
					// Course weeks show book data without its buttons, unlike ticket weeks.
					_bookItem.SetBookData(_bookItem.daoBookData, _bIsShowBtns: false);
					_bookItem.imageLoader.GetComponent<Button>().onClick.RemoveAllListeners();
					_bookItem.imageLoader.GetComponent<Button>().onClick.AddListener(delegate
					{
						AppManager.Instance.PlayEffect("sound_common_button_default_in");
						AppManager.Instance.selectedBookItemDao = _bookItem.daoBookData;
						AppManager.Instance.ShowBookDetailPopup(_b: true);
					});
				}
				else
				{
					_bookItem.objContainer.SetActive(value: false);
					_bookItem.objLock.SetActive(value: false);
					_bookItem.objComplete.SetActive(value: false);
				}
				num4++;
			}
			num++;
		}
		// Hides pooled rows past the last one used and moves them to the end so they stay below
		// the visible weeks.
		for (int i = num; i < frameScheduleList.items.Count; i++)
		{
			if (frameScheduleList.items[i].gameObject.activeSelf)
			{
				frameScheduleList.items[i].transform.SetAsLastSibling();
				frameScheduleList.items[i].gameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Posts the account's access key to the calendar URL. Only a successful result updates the UI;
	/// the failure handler does nothing.
	/// </summary>
	public void RequestCalendar()
	{
		RequestDao data = new RequestDao
		{
			accessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey
		};
		Debug.Log("<color=green>RequestCalendar requestDao</color> : " + data);
		Singleton<RequestManager>.Instance.doPost(Constants.urlCalendar, data, delegate(BestHTTP.HTTPResponse res, ResponseDao responseDao)
		{
			AppManager.Instance.EnableSpinnerUI(enable: false);
			Singleton<RequestManager>.Instance.responseDao = responseDao;
			ResultDao result = responseDao.result;
			Debug.Log("<color=green>result resultMsg </color> : " + result.message);
			Debug.Log("<color=green>result resultCode</color> : " + result.resultCode);
			if (ResultDao.IsSucess(result))
			{
				if (responseDao.myCalendar.progress.read != null)
				{
					frameProgressInfo.textReadCurrentCnt.text = responseDao.myCalendar.progress.read.progress.ToString();
					frameProgressInfo.textReadTotalCnt.text = responseDao.myCalendar.progress.read.total.ToString();
				}
				else
				{
					frameProgressInfo.textReadCurrentCnt.text = "0";
					frameProgressInfo.textReadTotalCnt.text = "0";
				}
				if (responseDao.myCalendar.progress.diagram != null)
				{
					frameProgressInfo.textDiagramCurrentCnt.text = responseDao.myCalendar.progress.diagram.progress.ToString();
					frameProgressInfo.textDiagramTotalCnt.text = responseDao.myCalendar.progress.diagram.total.ToString();
				}
				else
				{
					frameProgressInfo.textDiagramCurrentCnt.text = "0";
					frameProgressInfo.textDiagramTotalCnt.text = "0";
				}
				frameProgressInfo.textOtherbookCnt.text = responseDao.myCalendar.progress.otherBooks.ToString();
				int num = 0;
				int num2 = 0;
				float num3 = 0f;
				int num4 = 0;
				if (responseDao.myCalendar.mission.inprocess != null)
				{
					num = responseDao.myCalendar.mission.inprocess.progress;
					num2 = responseDao.myCalendar.mission.inprocess.total;
					// Mission ratio for the progress bar, e.g. 3 of 10 gives 0.3. The counters
					// stay at 0 when there is no mission in progress.
					num3 = (float)num / (float)num2;
					num4 = responseDao.myCalendar.mission.complete;
				}
				frameMissionInfo.progressbar.value = num3;
				frameMissionInfo.textCurrentCnt.text = num.ToString();
				frameMissionInfo.textTotalCnt.text = num2.ToString();
				frameMissionInfo.textCompleteCnt.text = num4.ToString();
				// Tabs are matched to courses by index, so tabBtns needs at least as many entries
				// as courseList.
				for (int i = 0; i < responseDao.myCalendar.courseList.Length; i++)
				{
					int _tabIdx = i;
					CalendarCourseDao _course = responseDao.myCalendar.courseList[_tabIdx];
					int num5 = 0;
					int _totalCntBook = 0;
					// num5 counts books with use == 1 and _totalCntBook counts all books. For
					// example, 5 books with 2 used produce the label "Name (2)" with bookCnt 5.
					if (_course.ticket != null && _course.ticket.scheduleList != null)
					{
						CalendarScheduleDao[] scheduleList = _course.ticket.scheduleList;
						foreach (CalendarScheduleDao calendarScheduleDao in scheduleList)
						{
							BookItemDao[] bookList = calendarScheduleDao.bookList;
							foreach (BookItemDao bookItemDao in bookList)
							{
								_totalCntBook++;
								if (bookItemDao.use == 1)
								{
									num5++;
								}
							}
						}
					}
					string text = string.Format("{0} ({1})", _course.name, num5);
					TabBtn tabBtn = frameTabBtn.tabBtns[_tabIdx];
					TextMeshProUGUI[] textBtn = tabBtn.textBtn;
					foreach (TextMeshProUGUI textMeshProUGUI in textBtn)
					{
						textMeshProUGUI.text = text;
					}
					tabBtn.bookCnt = _totalCntBook;
					tabBtn.GetComponent<Button>().onClick.RemoveAllListeners();
					tabBtn.GetComponent<Button>().onClick.AddListener(delegate
					{
						AppManager.Instance.PlayEffect("sound_studycommon_sfx_tab");
						// The tab handler captures its own course and count, so clicking
						// re-renders without another request.
						selectedTabIdx = _tabIdx;
						frameTabBtn.SetActiveBtn(selectedTabIdx);
						SetCourse(_course, _totalCntBook);
						frameScheduleList.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
					});
					saveAccessKey = Singleton<RequestManager>.Instance.responseLoginDao.account.accessKey;
					saveAccountId = Singleton<RequestManager>.Instance.responseLoginDao.account.id;
					// Auto-selects the first course with a used book only when no tab is already
					// chosen, so an earlier selection survives re-enables.
					if (num5 != 0 && selectedTabIdx == -1)
					{
						selectedTabIdx = _tabIdx;
					}
				}
				if (selectedTabIdx != -1)
				{
					frameTabBtn.SetActiveBtn(selectedTabIdx);
					SetCourse(responseDao.myCalendar.courseList[selectedTabIdx], frameTabBtn.tabBtns[selectedTabIdx].bookCnt);
				}
				else
				{
					// With no tab selected, the pool list is emptied and no course is drawn.
					frameScheduleList.items.Clear();
				}
			}
		}, delegate
		{
		});
	}
}
