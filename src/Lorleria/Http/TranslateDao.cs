/*
 * Per-page timed translations of a book. Each page number maps to a list of items, and each item
 * has start and end times and the translated text. pageList and translateList start null until
 * data is filled in.
 */
using System;
using System.Collections.Generic;

namespace Lorleria.Http
{
    [Serializable]
    public class TranslateDao : JsonDao
    {
        public int bookIdx;
        public string title;
        public List<TranslatePageDao> pageList;
    }

    [Serializable]
    public class TranslatePageDao : JsonDao
    {
        public int pageNumber;
        public List<TranslateItemDao> translateList;
    }

    [Serializable]
    public class TranslateItemDao : JsonDao
    {
        public float endTime;
        public float startTime;
        public string translate;
    }


}
