/*
 * At Start, collects the ScheduleItem of each tfContent child in order and hides every child, so
 * none shows until other code turns it on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorleria.Course
{
    public class FrameScheduleList : MonoBehaviour
    {
        public GameObject prefabItem;
        public Transform tfContent;
        public List<ScheduleItem> items;

        private void Start()
        {
            items.Clear();
            for (int i = 0; i < tfContent.childCount; i++)
            {
                items.Add(tfContent.GetChild(i).GetComponent<ScheduleItem>());
                tfContent.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
