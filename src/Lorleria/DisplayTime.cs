/*
 * Shows a count of seconds in a text field as H:MM:SS, or as M:SS below one hour; for example,
 * 3725 gives 1:02:05.
 */
using TMPro;
using UnityEngine;

namespace Lorleria
{
    public class DisplayTime : MonoBehaviour
    {
        public TextMeshProUGUI textTime;

        public void SetTime(int _seconds)
        {
            int h = _seconds / 3600, m = _seconds / 60 % 60, s = _seconds % 60;
            textTime.text = h > 0 ? $"{h}:{m:00}:{s:00}" : $"{m}:{s:00}";
        }
    }
}
