/*
 * Fills one numbered vocabulary row: an answer box that shows ? until answered, plus a
 * description, built either from a caret-marked sentence or from separate word, meaning, image and
 * audio values. wrongCnt counts this row's misses and is reset on each load.
 */
using BestHTTP;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram
{
    public class QuizVocabularyItem : MonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshProUGUI textNum;

        [SerializeField] private TMPro.TextMeshProUGUI textVocaDesc;

        [SerializeField] private ImageLoader imgVoca;

        public GameObject objCorrectBg;

        public DiagramTextBox textBox;

        public int itemIdx = 0;
        public int wrongCnt = 0;

        public string audioPath;

        public string imagePath;

        /// <summary>
        /// The answer is the text between the first two ^ and the description is everything after
        /// the second; ^apple^ a red fruit gives apple and " a red fruit". Text before the first ^
        /// is dropped, and with fewer than two ^ the Substring call throws.
        /// </summary>
        public void SetData(string _data, int _idx)
        {
            if (objCorrectBg != null)
                objCorrectBg.SetActive(false);
            wrongCnt = 0;
            // Numbering is one-based, so index 0 displays as 1.
            textNum.text = $"{_idx + 1}.";
            string text = _data;
            int idxStart = text.IndexOf("^");
            int idxEnd = text.IndexOf("^", idxStart + 1);
            Debug.Log($"_idxStart {idxStart} _idxEnd {idxEnd} ");
            string letter = text.Substring(idxStart + 1, idxEnd - idxStart - 1);
            letter = letter.Replace("^", "");
            textBox.id = _idx.ToString();
            textBox.SetData(letter);
            textBox.SetActiveBox(false);
            textBox.textWord.text = "?";
            textBox.bIsCorrectWord = false;
            string desc = text.Substring(idxEnd + 1, text.Length - idxEnd - 1);
            textVocaDesc.text = desc;
        }


        public void SetData(string _word, string _meaning, string _image, string _audio, int _idx)
        {
            wrongCnt = 0;
            textNum.text = $"{_idx + 1}.";
            textBox.id = _idx.ToString();
            textBox.SetData(_word);
            textBox.SetActiveBox(false);
            textBox.textWord.text = "?";
            textBox.bIsCorrectWord = false;
            textVocaDesc.text = _meaning;
            imgVoca.GetCoverImg(_image);
            // The path is kept so that ShowImage can reload the same cover image later.
            imagePath = _image;
            audioPath = _audio;
        }

        public void ShowImage()
        {
            imgVoca.GetCoverImg(imagePath);
        }
    }
}
