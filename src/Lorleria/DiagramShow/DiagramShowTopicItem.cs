/*
 * Resets a pooled row made of two DiagramShowItem children, the topic-name part and the book part,
 * by clearing each of them.
 */
using BestHTTP.SocketIO;
using DG.Tweening;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine;
using Lorleria.Http;

namespace Lorleria.DiagramShow
{
public class DiagramShowTopicItem : MonoBehaviour
{
	public GameObject objTopicName;
	public GameObject objBook;

	public void ClearPoolItem ()
    {
		objTopicName.GetComponent<DiagramShowItem>().ClearPoolItem();
		objBook.GetComponent<DiagramShowItem>().ClearPoolItem();
    }
}
}
