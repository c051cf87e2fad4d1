/*
 * Serializable record of a page number, a page index and start and end times.
 */
using System;
using UnityEngine;

namespace Lorleria
{
    [System.Serializable]
    public class SavePageDataInfo {
        public int pageNo;
        public int pageIdx;
        public DateTime startTime, endTime;

        public SavePageDataInfo(int _pageNo) {
            pageNo = _pageNo;
            // Both times start at the moment of construction; pageIdx stays 0 until it is
            // assigned.
            startTime = DateTime.Now;
            endTime = DateTime.Now;
        }
    }
}
