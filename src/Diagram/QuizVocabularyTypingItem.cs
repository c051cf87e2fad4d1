/*
 * Represents one letter slot in a vocabulary typing quiz, holding the expected letter and showing
 * whether the slot is waiting, active, filled, correct or wrong. SetData resets the slot for a new
 * word, except that a hyphen is routed to SetSpecialLetter, which shows it as fixed text with no
 * boxes or underline. A caller marks the current slot with SetCurrentLetter, displays a chosen
 * word-bank letter with SetLetter, and checks it with InputLetter, which colours the slot and runs
 * the callback in either case. SetSize and SetWidthSize keep the text and both boxes at matching
 * minimum sizes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram
{
    public class QuizVocabularyTypingItem : MonoBehaviour
    {
        public TextMeshProUGUI textLetter;
        public GameObject objActiveBox, objWaitingBox;
        [SerializeField] Image imgUnderLine;
        public Button btnItem;
        /// <summary>
        /// Cleared by SetData and SetSpecialLetter; nothing in this class assigns it.
        /// </summary>
        public WordBankItem linkWordBankItem;
        public bool bIsCorrectLetter;
        public int itemIdx;
        public string letter;
        /// <summary>
        /// Reset to 0 by SetData and SetSpecialLetter; nothing here increments it.
        /// </summary>
        public int wrongCnt = 0;
        public string id;
        public bool bIsSelectedLetter;
        public bool bIsSpecialLetter;

        public void SetData(string _data, int _idx)
        {
            // A hyphen returns early, so itemIdx and id keep whatever values they held before.
            if (_data.Equals("-"))
            {
                SetSpecialLetter(_data);
                return;
            }
            // The accented letter is stored as "o’", so InputLetter matches only a word-bank item
            // whose strWord is that exact string.
            if (_data.Equals("ó"))
            {
                _data = "o’";
            }

            letter = _data;
            // The text starts empty and hidden, and the waiting box marks the slot as unfilled.
            textLetter.text = "";
            textLetter.gameObject.SetActive(false);

            bIsCorrectLetter = false;
            bIsSpecialLetter = false;

            wrongCnt = 0;

            itemIdx = _idx;
            id = _idx.ToString();

            linkWordBankItem = null;
            objActiveBox.SetActive(false);
            objWaitingBox.SetActive(true);

            textLetter.color = Lorleria.Extention.hexToColor("#383838");
            imgUnderLine.color = Lorleria.Extention.hexToColor("#7F888C");
            imgUnderLine.gameObject.SetActive(true);
        }

        public void SetSize(float _itemSize)
        {
            // Makes the slot square: SetSize(80) gives an 80 by 80 rect and minimum width and
            // height of 80 on the text and both boxes.
            GetComponent<RectTransform>().sizeDelta = new Vector2(_itemSize, _itemSize);

            textLetter.GetComponent<LayoutElement>().minWidth = _itemSize;
            textLetter.GetComponent<LayoutElement>().minHeight = _itemSize;


            objActiveBox.GetComponent<LayoutElement>().minWidth = _itemSize;
            objActiveBox.GetComponent<LayoutElement>().minHeight = _itemSize;

            objWaitingBox.GetComponent<LayoutElement>().minWidth = _itemSize;
            objWaitingBox.GetComponent<LayoutElement>().minHeight = _itemSize;
        }
        /// <summary>
        /// Changes only the children's minimum widths; the slot's own rect and all heights stay as
        /// they were.
        /// </summary>
        public void SetWidthSize(float _widthSize)
        {
            textLetter.GetComponent<LayoutElement>().minWidth = _widthSize;

            objActiveBox.GetComponent<LayoutElement>().minWidth = _widthSize;

            objWaitingBox.GetComponent<LayoutElement>().minWidth = _widthSize;
        }

        public void SetLetter(string _letter)
        {
            Debug.Log("SetLetter");
            // Shows the letter and hides both boxes but does not judge it; InputLetter does the
            // check.
            textLetter.text = _letter;
            textLetter.gameObject.SetActive(true);
            objActiveBox.SetActive(false);
            objWaitingBox.SetActive(false);
        }

        public void SetDefaultLetter()
        {
            Debug.Log("SetDefaultLetter");
            bIsSelectedLetter = false;
            textLetter.gameObject.SetActive(false);
            objActiveBox.SetActive(false);
            objWaitingBox.SetActive(true);
            textLetter.color = Lorleria.Extention.hexToColor("#383838");
            imgUnderLine.color = Lorleria.Extention.hexToColor("#7F888C");
        }

        public void SetCurrentLetter()
        {
            Debug.Log("SetDefaultLetter");
            bIsSelectedLetter = true;
            textLetter.gameObject.SetActive(false);
            objActiveBox.SetActive(true);
            objWaitingBox.SetActive(false);
        }

        public void SetCorrectLetter()
        {
            Debug.Log("SetCorrectLetter");
            // Overwrites the shown text with the expected letter.
            textLetter.text = letter;
            bIsCorrectLetter = true;
        }

        public void SetWrongLetter()
        {
            Debug.Log("SetWrongLetter");
            // Fixed hyphen slots never take the wrong colour.
            if(bIsSpecialLetter)
                return;

            textLetter.color = Lorleria.Extention.hexToColor("#FD4852");
            imgUnderLine.color = Lorleria.Extention.hexToColor("#FD4852");
        }

        public void InputLetter(WordBankItem _word, Action _onComplte)
        {
            // Exact, case-sensitive comparison: letter "a" against strWord "A" counts as wrong.
            if(letter.Equals(_word.strWord))
            {
                SetCorrectLetter();

                // The callback runs in both branches, so the caller continues after right and
                // wrong answers alike; wrongCnt is not changed here.
                if(_onComplte != null)
                    _onComplte();
            }
            else
            {
                SetWrongLetter();

                if(_onComplte != null)
                    _onComplte();
            }
        }

        public void SetSpecialLetter(string _letter)
        {
            Debug.Log("SetSpecialLetter");
            bIsSpecialLetter = true;
            textLetter.text = _letter;
            textLetter.gameObject.SetActive(true);
            // bIsCorrectLetter stays false, and with boxes and underline hidden the hyphen reads
            // as plain text.
            bIsCorrectLetter = false;

            wrongCnt = 0;
            linkWordBankItem = null;
            objActiveBox.SetActive(false);
            objWaitingBox.SetActive(false);
            textLetter.color = Lorleria.Extention.hexToColor("#383838");
            imgUnderLine.color = Lorleria.Extention.hexToColor("#7F888C");
            imgUnderLine.gameObject.SetActive(false);
        }
    }
}
