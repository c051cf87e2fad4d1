/*
 * Holds inspector references for the calendar frame: a top area, the mission count and total
 * labels, and two BookItem lists, one for the week's books and one for read books.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Lorleria.Http;

namespace Lorleria.Main{
public class FrameMyCalendar : MonoBehaviour
{
    public GameObject objTopArea;
    public TextMeshProUGUI textCntMission;
    public TextMeshProUGUI textTotalCntMission;
    
    public List<BookItem> weekBooks = new List<BookItem>();
    public List<BookItem> readBooks = new List<BookItem>();
}
}
