/*
 * Keeps the list of books shown in the diagram list and hands it to the scroll view.
 * CheckCurrentDiagramList rebuilds that list from the source data only when currentBookCount is
 * -1, which happens on first use or when RequestManager's course index changes. Otherwise it keeps
 * the current list, including one set by the edit screen, and only resets the selection. SetData
 * runs that check, then fills the scroll view and scrolls to the selected row.
 */
using System;
using System.Collections.Generic;
using Lorleria.Http;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Lorleria.DiagramShow
{
public class FrameDiagramShowList : MonoBehaviour 
{
	[Header("[ Common ]")]
	public TextMeshProUGUI textCurrentCount;
	public TextMeshProUGUI textTotalCount;
	public GameObject objEditBtn;
	[SerializeField] Sprite spriteEditActive;
	[SerializeField] Sprite spriteEditDeActive;

	public List<DiagramDao> curDiagramList = new List<DiagramDao>();
	[SerializeField] List<DiagramDao> _originDiagramList = new List<DiagramDao>();
	int currentBookCount = -1;
	public int idxSelected = 0;
	[SerializeField] int prevCourseIdx = -1;

	public ScrollRectDiagramShowList scrollRectDiagramShowList; 
	Color _dimColor = Extention.hexToColor("#DEDEDE");

	public void SetData (List<DiagramDao> _originDiagramList, Action _onComplete = null)
	{   
		CheckCurrentDiagramList(_originDiagramList);

		textCurrentCount.text = currentBookCount.ToString();
		scrollRectDiagramShowList.SetData(curDiagramList, () => {
			scrollRectDiagramShowList.ScrollToFocusedItem(idxSelected);
			_onComplete?.Invoke();
		});
	}

	public void CheckCurrentDiagramList (List<DiagramDao> originDiagramList)
	{
		// Both branches reset in the same way; -1 means no course has been seen yet.
		if (prevCourseIdx == -1) 
		{
			currentBookCount = -1;
			idxSelected = 0;
			prevCourseIdx = Singleton<RequestManager>.Instance.courseIdx;
		}
		else if (prevCourseIdx != Singleton<RequestManager>.Instance.courseIdx) 
		{
			currentBookCount = -1;
			idxSelected = 0;
			prevCourseIdx = Singleton<RequestManager>.Instance.courseIdx;
		}

		if (currentBookCount == -1) 
		{
			_originDiagramList.Clear();
			foreach (DiagramDao diagramDao in originDiagramList) 
			{
				_originDiagramList.Add(new DiagramDao().CopySimpleDiagramDao(diagramDao));
			}

			curDiagramList.Clear();
			// Comparing y to x sorts the newest study date first.
			_originDiagramList.Sort((x, y) => {
				return DateTime.Compare(y.dtStudyDate, x.dtStudyDate);
			});

			// The count is capped at 25. For example, 30 entries with 3 topic-type ones give 25,
			// and the loop below copies the first 25 non-topic entries in date order.
			currentBookCount = _originDiagramList.Count <= 25 ? _originDiagramList.Count : 25;
			int cnt = currentBookCount;
			foreach (DiagramDao _diagramDao in _originDiagramList) 
			{
				if (cnt <= 0) break;
				if (!_diagramDao.bIsTopicType) 
				{
					curDiagramList.Add(new DiagramDao().CopySimpleDiagramDao(_diagramDao));
					cnt--;
				}
			}
		}
		else 
		{
			// Reuses the list as it is and clears old selection flags before idxSelected is
			// applied again.
			foreach (DiagramDao _diagramDao in curDiagramList) 
			{
				_diagramDao.bIsSelected = false;
			}
		}

		// An index past the end, for example after the list shrank, falls back to the first row.
		if (idxSelected < curDiagramList.Count && idxSelected >= 0) 
		{
			curDiagramList[idxSelected].bIsSelected = true;
		}
		else
		{
			idxSelected = 0;
			if (curDiagramList.Count > 0)
				curDiagramList[idxSelected].bIsSelected = true;
		}
	}    

	public void SetDiagramListFromEditList (List<DiagramDao> _editDiagramList)   
	{
		curDiagramList.Clear();
		foreach (DiagramDao _diagramDao in _editDiagramList) 
		{
			if (!_diagramDao.bIsTopicType && _diagramDao.bIsSelected) 
			{
				curDiagramList.Add(new DiagramDao().CopySimpleDiagramDao(_diagramDao));
				Debug.Log("Add curDiagramList : " + _diagramDao.bookName);
			}
		}

		idxSelected = 0;
		// Expects at least one selected non-topic entry, since index 0 is marked selected. The
		// count set here also stops CheckCurrentDiagramList from rebuilding over this list.
		curDiagramList[idxSelected].bIsSelected = true;
		currentBookCount = curDiagramList.Count;
		textCurrentCount.text = currentBookCount.ToString();
		scrollRectDiagramShowList.SetData(curDiagramList);
	}

	public void EnableEditBtn (bool enable) 
	{
		// Relies on child order: child 0 holds an Image and child 1 a TextMeshProUGUI, and both
		// are tinted white or dim gray.
		objEditBtn.GetComponent<Image>().overrideSprite = enable ? spriteEditActive : spriteEditDeActive;
        objEditBtn.transform.GetChild(0).GetComponent<Image>().color = enable ? Color.white : _dimColor;
		objEditBtn.transform.GetChild(1).GetComponent<TextMeshProUGUI>().color = enable ? Color.white : _dimColor;
	}								
}
}
