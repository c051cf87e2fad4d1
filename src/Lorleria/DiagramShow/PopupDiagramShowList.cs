/*
 * Runs the diagram list popup, switching between the list frame and the edit frame. SetData shows
 * the list frame, fills it from the given entries and rewires the edit, back and save buttons;
 * each handler closes over that call's entry list. Edit copies the entries into the edit frame,
 * back returns without applying anything, and save applies the edit only when the chosen book
 * count lies within the configured minimum and maximum.
 */
using System;
using System.Collections.Generic;
using Lorleria.Http;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.DiagramShow
{
public class PopupDiagramShowList : MonoBehaviour
{
	[Header("[ Common ]")]
	public Button btnClose;
	[Header("[ Diagram Type ]")]
	public FrameDiagramShowList frameDiagramList;
	public FrameDiagramShowListEdit frameDiagramListEdit;
	
	public void SetData (List<DiagramDao> _originDiagramList, Action _onComplete = null)
	{
		frameDiagramList.gameObject.SetActive(true);
		frameDiagramListEdit.gameObject.SetActive(false);
		
		// The total counts every entry, topic types included, while the list frame shows its own
		// capped count.
		frameDiagramList.textTotalCount.text = _originDiagramList.Count.ToString();
		frameDiagramList.SetData(_originDiagramList, _onComplete);
		frameDiagramList.EnableEditBtn(_originDiagramList.Count >= Constants.minCntDiagramShowListOrigin);

		#region 편집 버튼 초기화
		Button btnEdit = frameDiagramList.objEditBtn.GetComponent<Button>();
		// Listeners are removed before adding because SetData can run again on the same buttons;
		// otherwise handlers would stack and fire once per call.
		btnEdit.onClick.RemoveAllListeners();
		btnEdit.onClick.AddListener(()=> 
		{
			// Checked again on click because EnableEditBtn only changes the button's look, so the
			// button still receives clicks when it is shown as disabled.
			if (_originDiagramList.Count < Constants.minCntDiagramShowListOrigin)
			{
				AppManager.Instance.PlayEffect("sound_common_sfx_error");
                AppManager.Instance.ShowToastDiagramShow(LocalizeData.GetFormatString("text_check_bookcnt_01", Constants.minCntDiagramShowListOrigin));
				return;
			}

			AppManager.Instance.PlayEffect("sound_common_button_default_in");
			frameDiagramListEdit.CopyToEditData(_originDiagramList);
			frameDiagramList.gameObject.SetActive(false);
			frameDiagramListEdit.gameObject.SetActive(true);
		});
		#endregion

		#region [] 편집 > 이전 버튼 초기화
		Button btnPrev = frameDiagramListEdit.objBackBtn.GetComponent<Button>(); 
		btnPrev.onClick.RemoveAllListeners(); 
		btnPrev.onClick.AddListener(()=> 
		{
			AppManager.Instance.PlayEffect("sound_common_button_default_close");
			frameDiagramList.gameObject.SetActive(true);
			frameDiagramListEdit.gameObject.SetActive(false);
		});
		#endregion

		#region [] 편집 > 저장 버튼 초기화
		Button btnSave = frameDiagramListEdit.objSaveBtn.GetComponent<Button>();
		btnSave.onClick.RemoveAllListeners();
		btnSave.onClick.AddListener(()=> 
		{
			int bookCnt = frameDiagramListEdit.GetEnableBookCount();
			if (bookCnt < Constants.minCntDiagramShowListEdit) 
			{
				AppManager.Instance.PlayEffect("sound_common_sfx_error");
                AppManager.Instance.ShowToastDiagramShow(LocalizeData.GetFormatString("text_check_bookcnt_03", Constants.minCntDiagramShowListEdit));
			}
			else if (bookCnt > Constants.maxCntDiagramShowListEdit) 
			{
				AppManager.Instance.PlayEffect("sound_common_sfx_error");
                AppManager.Instance.ShowToastDiagramShow(LocalizeData.GetFormatString("text_check_bookcnt_02", Constants.maxCntDiagramShowListEdit));
			}
			else 
			{
				AppManager.Instance.PlayEffect("sound_common_button_default_close");
				frameDiagramList.gameObject.SetActive(true);
				frameDiagramListEdit.gameObject.SetActive(false);
				// The frames switch before the list is rebuilt from the edit frame's entries.
				frameDiagramList.SetDiagramListFromEditList(frameDiagramListEdit.editDiagramList);
			}
		});
		#endregion
	}

	public void CancelAction ()
	{
		AppManager.Instance.PlayEffect("sound_common_button_default_close");
		gameObject.SetActive(false);
		
		// Restores normal game speed when the popup closes.
		Time.timeScale = 1f;

		AppManager.Instance.ResumeSound();
	}
}
}
