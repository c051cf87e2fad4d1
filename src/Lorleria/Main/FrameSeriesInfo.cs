/*
 * Holds references for a series header: topic name, series image loader and series name; no
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Main
{
    public class FrameSeriesInfo : MonoBehaviour
    {
        public TMPro.TextMeshProUGUI textTopicName;
        public ImageLoader imgSeries;
        public TMPro.TextMeshProUGUI textSeriesName;
    }
}
