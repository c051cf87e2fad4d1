/*
 * Plain holder pairing a list of word transforms with bIsNewLineTag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Diagram
{
    public class DiagramSentenceBoxLine : MonoBehaviour
    {
        public bool bIsNewLineTag;
        public List<Transform> tfWords = new List<Transform>();
    }
}
