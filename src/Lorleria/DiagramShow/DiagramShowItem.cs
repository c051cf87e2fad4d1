/*
 * Binds one DiagramDao to a pooled list row. One of three setters fills the texts and icon, and
 * each registers onChangeItem as the dao's callback, so a selection change toggles the row's
 * highlight and toggle mark. ClearPoolItem undoes the binding before the row is reused.
 */
using BestHTTP.SocketIO;
using DG.Tweening;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine;
using Lorleria.Http;
using UnityEngine.SocialPlatforms;
using TMPro;

namespace Lorleria.DiagramShow
{
public class DiagramShowItem : MonoBehaviour
{
	public GameObject objIcon;
	public TextMeshProUGUI textBookSeries;
	public TextMeshProUGUI textBookTitle;
	public TextMeshProUGUI textDate;
	public GameObject objSelectBg;
	public GameObject objToggleOn;
	DiagramDao _diagramDao;
	bool bIsInit;

	public void SetData (DiagramDao diagramDao) 
    {
		_diagramDao = diagramDao;

		textBookSeries.text = diagramDao.topicName;
		textBookTitle.text = diagramDao.bookName;
		objIcon.GetComponent<Main.TopicItem>().SetTopicName(diagramDao.topicName);
		// Dates render as a four-digit year, then a two-digit month and day, separated by dots.
		textDate.text = _diagramDao.dtStudyDate.ToString("yyyy.MM.dd");
		bIsInit = true;
        // Plain assignment replaces any earlier handler, so only the most recently bound row
        // reacts to this dao.
        _diagramDao.onChangeItem = onChangeItem;
    }
	public void SetDataTopicName (DiagramDao diagramDao)
	{
		_diagramDao = diagramDao;

		textBookSeries.text = _diagramDao.topicName;
		objIcon.GetComponent<Main.TopicItem>().SetTopicName(_diagramDao.topicName);
		bIsInit = true;
        _diagramDao.onChangeItem = onChangeItem;
	}
	public void SetDataTopicBook(DiagramDao diagramDao)
	{
		_diagramDao = diagramDao;

		textBookSeries.text = diagramDao.topicName;
		textBookTitle.text = diagramDao.bookName;
		textDate.text = _diagramDao.dtStudyDate.ToString("yyyy.MM.dd");
		bIsInit = true;
        _diagramDao.onChangeItem = onChangeItem;
	}

	/// <summary>
	/// Driven by bIsSelected alone; objToggleOn is optional and is skipped when unassigned.
	/// </summary>
	void onChangeItem (DiagramDao diagramDao)
	{
		Debug.Log(string.Format("onChangeItem {0} {1}", diagramDao.bookName, diagramDao.bIsSelected));
		Debug.Log("curObject textBookTitle " + textBookTitle.text);

		if (diagramDao.bIsSelected)
        {			   
			objSelectBg.SetActive(true);
			if (objToggleOn != null) 
				objToggleOn.SetActive(true);
        }
        else
        {
			objSelectBg.SetActive(false);
			if (objToggleOn != null) 
				objToggleOn.SetActive(false);
		}
	}

	public void ClearPoolItem ()
    {
		// Detach the callback first so the dao no longer drives this row once it goes back to the
		// pool.
		if (_diagramDao != null) 
        {
            _diagramDao.onChangeItem = null;
        }
		
		_diagramDao = null;

		objSelectBg.gameObject.SetActive(false);
		objIcon.GetComponent<Main.TopicItem>().DisableItem();
		textBookSeries.text = "";
		textBookTitle.text = "";
		textDate.text = "";
		if (objToggleOn != null) 
			objToggleOn.SetActive(false);
		bIsInit = false;
    }
}
}
