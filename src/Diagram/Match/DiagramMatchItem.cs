/*
 * Drives one picture-and-word card of a matching diagram through its visual states. SetData stores
 * the word and the image and audio URLs, then loads the picture twice: first into the colour
 * loader, then, from that loader's callback, into the grayscale one. Each loader is hidden again
 * after its load, and the caller's onComplete runs last. The Set* methods then switch between
 * question, answer, example and feedback looks by toggling the card's own Image, the shadow and
 * feedback backgrounds, the two picture loaders, and the word's colour and size. ConnectLine shows
 * a line and sizes it toward another point.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using DG.Tweening;


namespace Diagram.Match
{
    public class DiagramMatchItem : MonoBehaviour
    {
        /// <summary>
        /// Colour picture and its grayscale twin; most state methods show one of them and hide the
        /// other.
        /// </summary>
        public ImageLoader imgPic;
        public ImageLoader imgPicGrayScale;
        public TextMeshProUGUI textWord;
        public GameObject objBgShadow;
        public GameObject objBgFeedback;
        public Image imgLine;
        public Button btnItem;
        /// <summary>
        /// SetCorrect uses index 0, SetWrong index 1 and SetGray index 2, so this array needs at
        /// least three entries.
        /// </summary>
        [SerializeField] Sprite[] _spritesBg;
        /// <summary>
        /// Only index 0 is read, by ConnectLine.
        /// </summary>
        [SerializeField] Sprite[] _spritesLine;

        /// <summary>
        /// Size that every non-feedback state restores; SetCorrect and SetWrong set 42 instead, so
        /// a later state call shrinks the word back.
        /// </summary>
        public float originFontSize = 36f;
        /// <summary>
        /// Kept so SetDefaultQuestion and SetGray can reload the picture later without the caller
        /// passing the URL again.
        /// </summary>
        string urlImg;
        [HideInInspector] public string urlAudio;

        string word;
        public bool bIsCorrect = false;

        public void SetData(string _word, string _image, string _audio, Action onComplete = null)
        {
            Debug.Log("SetData _word " + _word + " _image " + _image);
            // Cleared on every SetData so a reused card starts unanswered.
            bIsCorrect = false;
            
            word = _word;          
            textWord.fontSize = originFontSize;
            textWord.text = _word;
            urlImg = _image;
            urlAudio = _audio;

            imgPic.gameObject.SetActive(true);
            // The grayscale load is started only inside the colour loader's callback, so the two
            // loads happen in sequence and onComplete fires from the second callback.
            imgPic.GetCoverImg(urlImg, 1f, () => { 
                imgPic.gameObject.SetActive(false);
                Debug.Log("onComplete imgPic "+ _image);
                imgPicGrayScale.gameObject.SetActive(true);
                imgPicGrayScale.GetCoverImg(urlImg, 1f, () => { 
                    imgPicGrayScale.gameObject.SetActive(false);
                    Debug.Log("onComplete imgPicGrayScale "+ _image);
                    if(onComplete != null)
                        onComplete();
                });
                
            });
        }

        public void ConnectLine(Vector3 _targetPos)
        {
            imgLine.gameObject.SetActive(true);
            // Height is taken from the line's current rect; only the width changes.
            var _rect = imgLine.GetComponent<RectTransform>().rect;
            // Width is the world-space x distance from the target to this card: a card at x=500
            // and a target at x=200 give 300, while a target to the right gives a negative width.
            _rect.width = transform.position.x - _targetPos.x;
            
            imgLine.GetComponent<RectTransform>().sizeDelta = new Vector2(_rect.width, _rect.height);
            imgLine.overrideSprite = _spritesLine[0];
            imgLine.color = Lorleria.Extention.hexToColor("#D7D7D7");
        }

        public void SetDefaultQuestion()
        {
            Debug.Log("SetDefaultQuestion");
            // The card's own Image stays hidden in the question, answer and example looks and is
            // shown only in the feedback states.
            GetComponent<Image>().enabled = false;
            
            objBgShadow.SetActive(false);
            objBgFeedback.SetActive(false);
            imgPicGrayScale.gameObject.SetActive(false);
            imgPic.gameObject.SetActive(true);
            // Reloads the colour picture from the stored URL, this time with no completion
            // callback.
            imgPic.GetCoverImg(urlImg, 1f);
            textWord.text = word;
            textWord.color = Lorleria.Extention.hexToColor("#383838");
            textWord.fontSize = originFontSize;

            if(imgLine != null)
                imgLine.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unlike SetAnswerMode, this leaves both picture objects as they are and changes only the
        /// backgrounds, text and line.
        /// </summary>
        public void SetAnswerModeAll()
        {
            Debug.Log("SetAnswerModeAll");

            GetComponent<Image>().enabled = false;
            
            objBgShadow.SetActive(false);
            objBgFeedback.SetActive(false);
            textWord.text = word;
            textWord.color = Lorleria.Extention.hexToColor("#FFFFFF");
            textWord.fontSize = originFontSize; 

            if(imgLine != null)
                imgLine.gameObject.SetActive(false);
        }

        public void SetAnswerMode()
        {
            Debug.Log("SetAnswerMode");
            GetComponent<Image>().enabled = false;
            
            objBgShadow.SetActive(false);
            objBgFeedback.SetActive(false);
            imgPicGrayScale.gameObject.SetActive(false);
            imgPic.gameObject.SetActive(true);
            textWord.text = word;
            textWord.color = Lorleria.Extention.hexToColor("#FFFFFF");
            textWord.fontSize = originFontSize;    

            if(imgLine != null)
                imgLine.gameObject.SetActive(false);
        }

        public void SetAnswerModeGray()
        {
            Debug.Log("SetAnswerMode Gray");
            GetComponent<Image>().enabled = false;
            
            objBgShadow.SetActive(false);
            objBgFeedback.SetActive(false);
            imgPic.gameObject.SetActive(false);
            imgPicGrayScale.gameObject.SetActive(true);
            textWord.text = word;
            textWord.color = Lorleria.Extention.hexToColor("#FFFFFF");
            textWord.fontSize = originFontSize;    

            if(imgLine != null)
                imgLine.gameObject.SetActive(false);
        }

        public void SetDefaultExample()
        {
            Debug.Log("SetDefaultExample");
            GetComponent<Image>().enabled = false;
            
            // Only this look turns the shadow on; the line is left untouched here.
            objBgShadow.SetActive(true);
            objBgFeedback.SetActive(false);
            imgPicGrayScale.gameObject.SetActive(false);
            imgPic.gameObject.SetActive(true);
            textWord.text = word;
            textWord.color = Lorleria.Extention.hexToColor("#383838");
            textWord.fontSize = originFontSize;
        }

        public void SetCorrect()
        {
            Debug.Log("SetCorrect");
            GetComponent<Image>().enabled = true;
            
            objBgShadow.SetActive(false);
            objBgFeedback.SetActive(true);
            objBgFeedback.GetComponent<Image>().overrideSprite = _spritesBg[0];
            textWord.color = Lorleria.Extention.hexToColor("#0A95FF");
            // The feedback states enlarge the word to a fixed 42, whatever originFontSize holds.
            textWord.fontSize = 42f;
        }

        public void SetWrong()
        {
            Debug.Log("SetWrong");
            GetComponent<Image>().enabled = true;
            
            objBgShadow.SetActive(false);
            objBgFeedback.SetActive(true);
            objBgFeedback.GetComponent<Image>().overrideSprite = _spritesBg[1];
            textWord.color = Lorleria.Extention.hexToColor("#F0414B");
            textWord.fontSize = 42f;
        }

        public void SetGray()
        {
            Debug.Log("SetGray");
            imgPic.gameObject.SetActive(false);
            imgPicGrayScale.gameObject.SetActive(true);
            // Reloads the grayscale picture from the stored URL before showing it.
            imgPicGrayScale.GetCoverImg(urlImg, 1f);
            
            GetComponent<Image>().enabled = true;
            
            objBgShadow.SetActive(false);
            objBgFeedback.SetActive(true);
            objBgFeedback.GetComponent<Image>().overrideSprite = _spritesBg[2];
            textWord.color = Lorleria.Extention.hexToColor("#727272");
            textWord.fontSize = originFontSize;
        }
    }
}
