/*
 * Holds the text that shows a membership period; no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Main
{
    public class FrameMembershipInfo : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI textPeriod;
    }
}
