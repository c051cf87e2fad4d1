/*
 * Serializable shapes for a quiz item and its word objects; both lists start empty when an item is
 * constructed.
 */
using System;
using System.Collections.Generic;

namespace Diagram
{
    [Serializable]
    public class QuizServerData
    {
        public string quizType;
        public int quizNumber;
        public string direction;
        public string question;
        public string answer;
        public List<string> examples = new List<string>();
        public List<QuizObjectData> quizObjects = new List<QuizObjectData>();
    }

    [Serializable]
    public class QuizObjectData
    {
        public string word;
        public string meaning;
        public string urlImage;
        public string urlAudio;
    }
}
