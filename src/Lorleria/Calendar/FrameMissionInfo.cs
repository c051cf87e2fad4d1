/*
 * Holds Inspector references to a slider and to text labels for the total, current and complete
 * mission counts.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Calendar
{
    public class FrameMissionInfo : MonoBehaviour
    {
        public Slider progressbar;
        public TextMeshProUGUI textTotalCnt;
        public TextMeshProUGUI textCurrentCnt;
        public TextMeshProUGUI textCompleteCnt;
    }
}
