/*
 * Groups one numbered entry's label, QuestionCard, ExampleCard and Button as serialized
 * references.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Diagram.Match {
	public class MatchItemSet : MonoBehaviour {
		public TMPro.TextMeshProUGUI textNum;
		public QuestionCard questionCard;
		public ExampleCard exampleCard;
		public Button btnItem;
	}
}
