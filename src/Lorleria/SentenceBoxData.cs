/*
 * Holds one sentence of a page: its text and tokens, the word boxes matched to it, one highlight
 * rect per text line, and timing taken from its first and last words.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
#pragma warning disable CS0618

namespace Lorleria
{
    [Serializable]
    public class SentenceBoxData
    {
        public string sentence;

        public float startTime;
        public float endTime;
        public float duration { get { return endTime - startTime; } }


        public string[] words;

        public bool bIsSoundEnd = false;

        public List<RectData> rectList = new List<RectData>();

        public List<WordBoxData> wordBoxDatas = new List<WordBoxData>();
    }
}
