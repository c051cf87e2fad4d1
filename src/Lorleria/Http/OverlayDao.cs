/*
 * Describes timed overlays for book pages. Each page has sentences, and each sentence carries
 * start and end times plus its own words. Each page also holds a word list directly. A word has
 * timing, its text and a rectangle given as left, top, width and height floats. All lists stay
 * null until data is filled in, so readers must check them before enumerating.
 */
using System;
using System.Collections.Generic;


namespace Lorleria.Http
{
    [Serializable]
    public class OverlayDao : JsonDao
    {
        public string overlayType;
        public List<OverlayPageDao> pageList;
    }

    [Serializable]
    public class OverlayPageDao : JsonDao
    {
        public int pageNumber;
        public List<OverlaySentenceDao> sentenceList;
        public List<OverlayWordDao> wordList;
        public string overlayType;
    }

    [Serializable]
    public class OverlaySentenceDao : JsonDao
    {
        public float endTime;
        public string sentence;
        public float startTime;
        public List<OverlayWordDao> wordList;
    }

    [Serializable]
    public class OverlayWordDao : JsonDao
    {
        public float endTime;
        public float startTime;
        public OverlayRectDao rect;
        public string word;
    }

    [Serializable]
    public class OverlayRectDao : JsonDao
    {
        public float height;
        public float left;
        public float top;
        public float width;
    }
}
