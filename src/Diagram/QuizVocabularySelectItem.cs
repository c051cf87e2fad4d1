/*
 * Displays one quiz choice or the question card and switches it between visual states. SetData
 * stores the word, meaning and image and audio URLs, resets text sizes and the button, and clears
 * images. One of the Set state methods then lays the item out, and only those methods load images.
 * Each state branches on bPictureType, which the caller sets before SetData: picture mode shows
 * words on examples and the image on the question card, and text mode does the reverse.
 */
using DG.Tweening;
using Lorleria;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram
{
    public class QuizVocabularySelectItem : MonoBehaviour
    {
        public bool bPictureType = true;

        public int itemIdx;
        public TextMeshProUGUI textNo;
        public TextMeshProUGUI textVoca;
        public TextMeshProUGUI textMeaning;

        public ImageLoader imgVoca;
        public ImageLoader imgVocaGrayscale;

        public Button btnItem;
        /// <summary>
        /// SetData and every state method dereference it, so it must be assigned before they run.
        /// </summary>
        [HideInInspector] public DiagramTextBox textBox;

        /// <summary>
        /// Optional: shown only by SetWrongExample in picture mode and hidden by SetDefaultExample.
        /// </summary>
        [SerializeField] GameObject bgWrong;

        [SerializeField] Material matGrayScale;

        /// <summary>
        /// Set by the quiz after SetData; SetData does not reset it.
        /// </summary>
        public bool bIsCorrect = false;

        string urlImg;
        [HideInInspector] public string urlAudio;

        string word;
        string meaning;

        /// <summary>
        /// Resets the item for a new round. _idx is the display position, so 0 shows "1.". Images
        /// are cleared here and loaded again only by a state method, so SetData alone leaves no
        /// image, and the scale is set back to one.
        /// </summary>
        public void SetData(string _word, string _meaning, string _image, string _audio, int _idx)
        {
            this.transform.localScale = Vector3.one;


            itemIdx = _idx;

            if(textNo != null)
            {                
                textNo.text = string.Format("{0}.", _idx + 1);
            }

            textBox.id = _idx.ToString();
            textBox.SetData(_word);
            textBox.SetActiveBox(false);
            textBox.imgBox.color = Color.white;
            textBox.textWord.text = _word;            
            textBox.bIsCorrectWord = false;

            this.word = _word;
            this.meaning = _meaning;

            // Returned to 36 because the question, correct and dimmed states change these sizes.
            textBox.textWord.fontSize = 36;
            textBox.textSoundWord.fontSize = 36;

            imgVoca.DestroyCoverImg();

            urlImg = _image;
            urlAudio = _audio;

            btnItem.interactable = true;

            if(imgVocaGrayscale != null)
            {
                imgVocaGrayscale.DestroyCoverImg();
                imgVocaGrayscale.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Picture mode uses a taller layout, 294 against 272 in text mode. Text mode shows the
        /// word at size 54 with auto sizing off.
        /// </summary>
        public void SetDefaultQuestion()
        {
            textBox.imgBox.color = Color.white;

            Debug.Log("SetDefaultQuestion");

            textBox.textWord.gameObject.SetActive(true);

            if (bPictureType)
            {
                textBox.gameObject.SetActive(false);
                imgVoca.gameObject.SetActive(true);

                imgVoca.GetCoverImg(urlImg);

                textMeaning.text = meaning;

                this.GetComponent<LayoutElement>().preferredHeight = 294f;
            }
            else
            {
                textBox.gameObject.SetActive(true);

                textBox.SetActiveBox(true);

                textBox.textWord.enableAutoSizing = false;
                textBox.textWord.fontSize = 54;
                textBox.textWord.color = Extention.hexToColor("#0A95FF");

                textBox.textSoundWord.fontSize = 54;

                imgVoca.gameObject.SetActive(false);

                textMeaning.text = meaning;

                this.GetComponent<LayoutElement>().preferredHeight = 272f;
            }
        }

        /// <summary>
        /// Used after SetData, and again to undo the wrong state after its 1.5-second display; it
        /// also hides the wrong background.
        /// </summary>
        public void SetDefaultExample()
        {
            textBox.imgBox.color = Color.white;

            Debug.Log("SetDefaultExample");

            if (!bPictureType)
            {
                textBox.gameObject.SetActive(true);

                textBox.SetActiveBox(false);

                imgVoca.gameObject.SetActive(true);

                imgVoca.GetCoverImg(urlImg);

                textBox.textWord.gameObject.SetActive(false);
            }
            else
            {
                textBox.gameObject.SetActive(true);

                textBox.SetActiveBox(false);

                textBox.textWord.text = word;
                textBox.textWord.color = Extention.hexToColor("#383838");

                imgVoca.gameObject.SetActive(false);

                textBox.textWord.gameObject.SetActive(true);
            }

            if(bgWrong != null)
            {
                bgWrong.SetActive(false);
            }
        }

        /// <summary>
        /// Both modes mark the sound box correct and recolor it. Text mode keeps the picture and
        /// hides the word; picture mode enlarges the word to 54 with auto sizing off.
        /// </summary>
        public void SetCorrectExample()
        {
            Debug.Log("SetCorrectExample");

            if (!bPictureType)
            {
                textBox.gameObject.SetActive(true);

                textBox.bIsCorrectWord = true;
                textBox.SetCorrectBox();

                textBox.imgBox.color = Extention.hexToColor("#3594FF");

                imgVoca.gameObject.SetActive(true);

                textBox.textWord.gameObject.SetActive(false);
            }
            else
            {
                textBox.gameObject.SetActive(true);

                textBox.bIsCorrectWord = true;
                textBox.SetCorrectBox();

                textBox.imgBox.color = Extention.hexToColor("#3594FF");

                textBox.textWord.enableAutoSizing = false;
                textBox.textWord.fontSize = 54;

                textBox.textSoundWord.enableAutoSizing = false;
                textBox.textSoundWord.fontSize = 54;
            }
        }
        /// <summary>
        /// In picture mode a wrong word pick switches to the item's image plus the wrong
        /// background; in text mode the word is recolored and the image hidden.
        /// </summary>
        public void SetWrongExample()
        {
            textBox.imgBox.color = Color.white;
            textBox.textWord.gameObject.SetActive(true);

            Debug.Log("SetWrongExample");

            if (bPictureType)
            {
                textBox.gameObject.SetActive(false);

                imgVoca.gameObject.SetActive(true);

                imgVoca.GetCoverImg(urlImg);

                if (bgWrong != null)
                {
                    bgWrong.SetActive(true);
                }
            }
            else
            {
                textBox.gameObject.SetActive(true);

                textBox.bIsCorrectWord = false;
                textBox.SetCorrectBox();

                textBox.textWord.color = Extention.hexToColor("#FD4852");

                imgVoca.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Picture mode shrinks the word to 32 and greys it. In text mode the grayscale loader
        /// replaces the normal image when imgVocaGrayscale is set; otherwise the normal image is
        /// shown again.
        /// </summary>
        public void SetDimedExample()
        {
            textBox.imgBox.color = Color.white;
            Debug.Log("SetDimedExample");

            if (bPictureType)
            {
                textBox.SetActiveBox(true);
                textBox.textWord.fontSize = 32;

                textBox.textSoundWord.fontSize = 32;

                textBox.textWord.color = Extention.hexToColor("#727272");

            }
            else
            {
                textBox.gameObject.SetActive(true);

                textBox.SetActiveBox(true);

                imgVoca.gameObject.SetActive(false);

                if (imgVocaGrayscale != null)
                {
                    imgVoca.gameObject.SetActive(false);

                    imgVocaGrayscale.gameObject.SetActive(true);
                    imgVocaGrayscale.GetCoverImg(urlImg, 0.5f);

                    textBox.textWord.gameObject.SetActive(false);
                }
                else
                {
                    imgVoca.gameObject.SetActive(true);

                    textBox.textWord.gameObject.SetActive(false);
                }
            }
        }
    }
}
