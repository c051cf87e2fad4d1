/*
 * Holds four text fields for a collection header; it has no behavior, and other code fills them.
 */
using UnityEngine;
using TMPro;

namespace Lorleria.Collection {
    public class FrameHeader : MonoBehaviour {
        public TextMeshProUGUI textPublisher;
        public TextMeshProUGUI textSortType;
        public TextMeshProUGUI textCurrentCnt;
        public TextMeshProUGUI textTotalCnt;

    }
}
