/*
 * Holds one text field for a ticket period, with no behavior.
 */
using TMPro;
using UnityEngine;

namespace Lorleria.Course
{
    public class FrameTicketInfo : MonoBehaviour
    {
        public TextMeshProUGUI textTicketPeriod;
    }
}
