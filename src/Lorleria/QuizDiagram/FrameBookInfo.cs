/*
 * Holds the text field for a book title, with no behavior.
 */
using TMPro;
using UnityEngine;

namespace Lorleria.QuizDiagram {
    public class FrameBookInfo : MonoBehaviour {
        public TextMeshProUGUI textBookTitle;
    }
}
