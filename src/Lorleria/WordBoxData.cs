/*
 * Holds one word's overlay box: its audio start and end times, a rectangle in page fractions, and
 * the Image drawn for it; the pos and size properties scale the fractions by the current page
 * size.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Lorleria
{
    [Serializable]
    public class WordBoxData
    {
        public int wordIdx = -1;
        public bool bIsFirstPage = false;

        public float startTime;
        public float endTime;
        public float duration { get { return endTime - startTime; } }

        public float rectX;
        public float rectY;
        public float rectWidth;
        public float rectHeight;


        public string word;
        public int wordNum;

        public float curWidth;
        public float curHeight = 1080;
        float orignWidth = 1200;
        float orignHeight = 1440;

        /// <summary>
        /// Example: rectX 0.25 at curWidth 900 gives posX 225; posY is negated because boxes hang
        /// downward from the parent's top-left.
        /// </summary>
        public int posX { get { return (int)(rectX * curWidth); } }
        public int posY { get { return -(int)(rectY * curHeight); } }
        public int width { get { return (int)(rectWidth * curWidth); } }
        public int height { get { return (int)(rectHeight * curHeight); } }
        public float ratioWidth { get { return (curWidth / orignWidth); } }
        public float ratioHeight { get { return (curHeight / orignHeight); } }

        public Image imgBox;

    }
}
