/*
 * Holds references for one schedule row: the lock object, week marker, book items and selection
 * background.
 */
using UnityEngine;
using UnityEngine.UI;
using Lorleria.Http;
using TMPro;

namespace Lorleria.Course
{
    public class ScheduleItem : MonoBehaviour
    {
        public GameObject objLock;
        public FrameWeekInfo week;
        public BookItem[] books;
        public Image bgSelect;
    }
}
