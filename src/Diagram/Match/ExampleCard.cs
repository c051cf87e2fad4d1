/*
 * Unity component holding an example card's title, SoundBox, connecting-line object and linked
 * DiagramMatchItem data.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Diagram.Match {
	public class ExampleCard : MonoBehaviour {
		public TMPro.TextMeshProUGUI textTitle;
		public SoundBox soundBox;
		public GameObject objConnectLine;

		/// <summary>
		/// Public but hidden from the Inspector, so it is assigned from code.
		/// </summary>
		[HideInInspector] public DiagramMatchItem linkAnswerItem;
		public List<DiagramMatchItem> matchItems = new List<DiagramMatchItem>();
	}
}
