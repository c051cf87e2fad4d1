/*
 * Holds inspector references to a TMP input field and its search button.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Lorleria.Common
{
    public class FrameInputField : MonoBehaviour
    {
        public TMP_InputField inputField;
        public Button btnSearch;
    }
}
