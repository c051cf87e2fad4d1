/*
 * Holds the serializable layout tree of a diagram. DiagramClientData wraps a root
 * DiagramObjectData, and each node carries type flags, text, colors, RectTransform layout values
 * and its children. The non-serialized lists are left for runtime components, and GetData copies a
 * node's stored layout onto a live RectTransform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Diagram
{
    // Diagram.json (저작툴 레이아웃)
    [Serializable]
    public class DiagramClientData
    {
        public DiagramObjectData parentData;

        /// <summary>
        /// Marked NonSerialized, so these are not serialized. They start empty (sentenceBoxGrps
        /// starts null) and hold runtime objects.
        /// </summary>
        [NonSerialized] public List<DiagramTextBox> textBoxes = new List<DiagramTextBox>();
        [NonSerialized] public List<DiagramConnectLine> connectLines = new List<DiagramConnectLine>();
        [NonSerialized] public List<DiagramLayoutTextBoxGrp> layoutTextBoxGrps = new List<DiagramLayoutTextBoxGrp>();
        [NonSerialized] public DiagramSentenceBoxGrps sentenceBoxGrps;
    }

    [Serializable]
    public class DiagramObjectData
    {
        public string name;
        public List<DiagramObjectData> listOfChildrenData = new List<DiagramObjectData>();

        public string strDiagramId;
        public bool bIsText, bIsImage, bIsConnectLine, bIsSentence, bIsSentenceGrp, bIsLayoutHTextboxGrp;
        public bool bIsTextBox, bIsSmallTextBox, bIsVerticalTextBox, bIsNumberTextBox;
        public string strText;
        public string strTextBoxId;
        public string strSentence;
        public string strSentenceId;
        public string imgPath;
        public string hexColorText;
        public string hexColorDefaultBox;
        public float fontSize;
        public float numberBoxSize;

        /// <summary>
        /// Anchors and pivot default to the center and scale to one, so a node that lacks these
        /// values lays out centered at normal size.
        /// </summary>
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
        public Vector3 localScale = Vector3.one;

        [NonSerialized] public Transform thisTf;

        /// <summary>
        /// Also keeps the transform in thisTf; an empty stored name leaves the object's current
        /// name unchanged.
        /// </summary>
        public void GetData(RectTransform _rectTf)
        {
            thisTf = _rectTf;
            if (!string.IsNullOrEmpty(name)) _rectTf.name = name;
            _rectTf.anchorMin = anchorMin;
            _rectTf.anchorMax = anchorMax;
            _rectTf.pivot = pivot;
            _rectTf.sizeDelta = sizeDelta;
            _rectTf.anchoredPosition = anchoredPosition;
            _rectTf.localScale = localScale;
        }
    }

    public class DiagramServerData
    {
    }
}
