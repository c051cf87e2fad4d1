/*
 * Holds the two text fields that display a word count and a total word count.
 */
using TMPro;
using UnityEngine;

namespace Lorleria.Main
{
    /// <summary>
    /// <word-total-num> 주제단어 프레임
    /// </summary>
    public class FrameWordInfo : MonoBehaviour
    {
        public TextMeshProUGUI textCntWord;
        public TextMeshProUGUI textTotalCntWord;
    }
}
