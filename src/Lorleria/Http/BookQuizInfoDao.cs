/*
 * Quiz state for a book: status, timing, score and the question list. Each QuestionDao keeps all
 * of its values as strings, including the four answer choices, the correct answer, the user's
 * answer and a correctness flag. No numeric conversion happens here.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class BookQuizInfoDao : JsonDao
    {
        public string status;
        public string testTime;
        public string finishDate;
        public string score;
        public string lastNo;
        public string total;
        public QuestionDao[] questions;
    }

    [Serializable]
    public class QuestionDao : JsonDao
    {
        public string seq;
        public string no;
        public string question;
        public string score;
        public string correct;
        public string exam1;
        public string exam2;
        public string exam3;
        public string exam4;
        public string userData;
        public string correctYn;
        public string quesIdx;
        public string time;
        public string originUserData;

    }
}
