/*
 * Describes the server JSON shape of a quiz: an index and last question number plus its questions.
 * Each question carries item, answer and wrong-choice lists of one shared item type. quizNo is
 * excluded from serialization, so it holds only what the app assigns.
 */
using System;
using System.Collections.Generic;

namespace Lorleria.Http
{
    [Serializable]
    public class QuizDao : JsonDao
    {
        public int quizIndex;
        public int lastQuestionNum;
        public List<QuizQuestionDao> questionList;
    }

    [Serializable]
    public class QuizQuestionDao : JsonDao
    {
        public int idx;
        public int seq;
        public string type;
        public string category;
        public string direction;
        public string directionAudio;
        public string question;
        public string questionAudio;
        public List<QuizItemListDao> itemList;
        public List<QuizItemListDao> answerList;
        public List<QuizItemListDao> wrongList;

        [NonSerialized] public int quizNo;
    }

    [Serializable]
    public class QuizItemListDao : JsonDao
    {
        public int idx;
        public int num;
        public string word;
        public string meaning;
        public string image;
        public string audio;
        public string sentence;
        public string answer;
    }
}
