/*
 * Holds references to four TextMeshPro labels: a series count and a read count, each with its
 * total.
 */
using UnityEngine;
using TMPro;
namespace Lorleria.Main{
public class FrameBookInfo : MonoBehaviour
{
    public TextMeshProUGUI textCntSeries;
    public TextMeshProUGUI textTotalCntSeries;
    public TextMeshProUGUI textCntRead;
    public TextMeshProUGUI textTotalCntRead;
}
}
