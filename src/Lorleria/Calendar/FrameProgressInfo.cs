/*
 * Holds Inspector references to the text labels for read and diagram totals, their current counts,
 * and an other-book count.
 */
using TMPro;
using UnityEngine;

namespace Lorleria.Calendar
{
    public class FrameProgressInfo : MonoBehaviour
    {
        public TextMeshProUGUI textReadTotalCnt;
        public TextMeshProUGUI textReadCurrentCnt;

        public TextMeshProUGUI textDiagramTotalCnt;
        public TextMeshProUGUI textDiagramCurrentCnt;

        public TextMeshProUGUI textOtherbookCnt;
    }
}
