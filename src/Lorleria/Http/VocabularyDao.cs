/*
 * Describes the server JSON shape of a vocabulary list grouped by page, where each page holds its
 * word entries.
 */
using System;
using System.Collections.Generic;

namespace Lorleria.Http
{
    [Serializable]
    public class VocabularyDao : JsonDao
    {
        public List<VocabularyPageDao> pageList;
    }

    [Serializable]
    public class VocabularyPageDao : JsonDao
    {
        public int pageNumber;
        public List<BookWordDao> wordList;
    }

    [Serializable]
    public class BookWordDao : JsonDao
    {
        public int idx;
        public int bookIndex;
        public int wordNum;
        public string word;
        public string bookName;
        public string topicName;
        public string inputDate;

        [NonSerialized] public bool bIsCheck;

        /// <summary>
        /// Copies all fields into this instance and returns it, including the non-serialized
        /// bIsCheck flag, so a check mark survives the copy.
        /// </summary>
        public BookWordDao CopyBookWordDao(BookWordDao _data)
        {
            idx = _data.idx;
            bookIndex = _data.bookIndex;
            wordNum = _data.wordNum;
            word = _data.word;
            bookName = _data.bookName;
            topicName = _data.topicName;
            inputDate = _data.inputDate;
            bIsCheck = _data.bIsCheck;
            return this;
        }
    }
}
