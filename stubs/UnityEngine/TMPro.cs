// Stand-in for TextMeshPro (TMPro) text and input field (not the real package); no font layout: one line per '\n'
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Only some of TMP's alignment values are declared here; the package's enum has many more,
    /// such as the justified and baseline ones.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, Left = 513, Center = 514, Right = 516,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, Midline = 8194, MidlineRight = 8196,
    }

    public partial class TMP_FontAsset : UnityEngine.Object { }

    public struct TMP_LineInfo
    {
        public int characterCount, firstCharacterIndex, lastCharacterIndex, wordCount;
        public float length, width;
    }

    public partial class TMP_TextInfo
    {
        public int lineCount;
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
    }

    public partial class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
        public float fontSize { get; set; } = 36;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        /// <summary>
        /// Auto-sizing, font and line spacing are only stored here and change nothing; in TMP they
        /// change the text's layout and its font size.
        /// </summary>
        public bool enableAutoSizing { get; set; }
        public TMP_FontAsset font { get; set; }
        public float lineSpacing { get; set; }

        // Lines are the text's '\n' lines (nothing wraps, there is no font); width = characters * fontSize / 2.
        public TMP_TextInfo textInfo
        {
            // A new TMP_TextInfo is built on every read, and changes made to it are not kept; TMP
            // instead fills and returns one cached object when it lays out the text mesh.
            get
            {
                var lines = (text ?? "").Split('\n');
                var info = new TMP_TextInfo { lineCount = lines.Length, lineInfo = new TMP_LineInfo[lines.Length] };
                int start = 0;
                for (int i = 0; i < lines.Length; i++)
                {
                    var l = lines[i];
                    info.lineInfo[i] = new TMP_LineInfo
                    {
                        characterCount = l.Length, firstCharacterIndex = start, lastCharacterIndex = start + Math.Max(l.Length - 1, 0),
                        wordCount = l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length,
                        width = l.Length * fontSize / 2, length = l.Length * fontSize / 2,
                    };
                    start += l.Length + 1;
                }
                return info;
            }
        }
    }

    public partial class TextMeshProUGUI : TMP_Text { }

    public partial class TMP_InputField : Selectable
    {
        [Serializable] public partial class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public partial class SubmitEvent : UnityEvent<string> { }
        string _text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public string text
        {
            get => _text;
            set { var v = value ?? ""; if (v == _text) return; _text = v; onValueChanged.Invoke(v); }
        }
        // one field has the focus at a time: the one selected last
        public bool isFocused => EventSystem.current.selected == gameObject;
        /// <summary>
        /// This only selects the object; TMP's ActivateInputField also starts editing with a caret
        /// and, on mobile, opens the touch keyboard.
        /// </summary>
        public void ActivateInputField() => Select();

        // Return (or Enter) ends the edit of the focused field, as a single-line field does
        void Update()
        {
            if (!isFocused || !(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) return;
            EventSystem.current.selected = null;
            onEndEdit.Invoke(text);
        }
    }

    public static partial class TMPro_ExtensionMethods
    {
        public static bool CompareRGB(this Color32 a, Color32 b) => a.r == b.r && a.g == b.g && a.b == b.b;
    }
}
