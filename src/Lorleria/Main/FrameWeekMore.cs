/*
 * Holds references for a week section's continue and complete marks, course buttons and book
 * slots; no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria.Main
{
    public class FrameWeekMore : MonoBehaviour
    {
        public GameObject objContinue;
        public GameObject objComplete;
        public GameObject objNextCourse;
        public GameObject objMyCourseBtn;
        public List<GameObject> books;
    }
}
