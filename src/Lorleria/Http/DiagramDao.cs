/*
 * Holds the data for a diagram study item and its questions, linked question pairs and sentences
 * as read from server JSON. Fields marked NonSerialized carry UI state, such as selection, topic
 * mode and a change callback, and are left out of serialization. CopySimpleDiagramDao pours
 * another item's fields into this instance so it can be reused.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lorleria.Http
{
    [Serializable]
    public class DiagramDao : JsonDao
    {
        public int idx;
        public int seq;
        public string diagramType;
        public string isbn;
        public string bookName;
        public string topicName;
        public int studyIndex;
        public string studyDate;
        public string locale;
        public string play;
        public string direction;
        public string directionAudio;
        public ResourceDao resource;
        public List<DiagramQuestionDao> questionList;
        public List<DiagramQuestionDao> localeList;
        public List<DiagramQuestionSetDao> linkList;
        public List<DiagramSentenceDao> sentenceList;

        [NonSerialized] public int idxDiagram;
        [NonSerialized] public bool bIsSelected;
        [NonSerialized] public bool bIsTopicType;
        [NonSerialized] public Action<DiagramDao> onChangeItem;

        // 서버 studyDate : "yyyy-MM-dd HH:mm:ss" 또는 ISO, 없으면 MinValue
        public DateTime dtStudyDate
        {
            get
            {
                DateTime _date;
                // Parses with the invariant culture, so results do not depend on the device
                // locale. A null, empty or unreadable studyDate yields DateTime.MinValue rather
                // than an exception.
                return DateTime.TryParse(studyDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out _date) ? _date : DateTime.MinValue;
            }
        }

        /// <summary>
        /// Copies every field except bIsSelected and onChangeItem, so this instance keeps its own
        /// selection flag and callback. The lists and resource are reference types assigned
        /// directly, so both objects share them, and editing a question list through one is seen
        /// through the other. Returns this for chaining.
        /// </summary>
        public DiagramDao CopySimpleDiagramDao(DiagramDao _data)
        {
            idx = _data.idx;
            seq = _data.seq;
            diagramType = _data.diagramType;
            isbn = _data.isbn;
            bookName = _data.bookName;
            topicName = _data.topicName;
            studyIndex = _data.studyIndex;
            studyDate = _data.studyDate;
            locale = _data.locale;
            play = _data.play;
            direction = _data.direction;
            directionAudio = _data.directionAudio;
            resource = _data.resource;
            questionList = _data.questionList;
            localeList = _data.localeList;
            linkList = _data.linkList;
            sentenceList = _data.sentenceList;
            idxDiagram = _data.idxDiagram;
            bIsTopicType = _data.bIsTopicType;
            return this;
        }
    }

    [Serializable]
    public class DiagramQuestionDao : JsonDao
    {
        public string textId;
        public string word;
        public string wordLocale;
        public string audio;
        public string image;

        [NonSerialized] public bool bIsConnectedBox;
    }

    [Serializable]
    public class DiagramQuestionSetDao : JsonDao
    {
        public DiagramQuestionDao primary;
        public DiagramQuestionDao secondary;
    }

    [Serializable]
    public class DiagramSentenceDao : JsonDao
    {
        public string num;
        public string sentence;
        public string sentenceAudioPath;
        public string sentenceLocale;
        public string countryCd;
    }
}
