/*
 * Unity component holding a question card's title text, its DiagramMatchItem data and SoundBox.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Diagram.Match {
	public class QuestionCard : MonoBehaviour {
		public TMPro.TextMeshProUGUI  textTitle;
		public DiagramMatchItem       matchItem;
		public SoundBox               soundBox;
	}
}
