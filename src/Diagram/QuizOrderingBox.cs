/*
 * Holds one numbered answer slot. SetData stores the expected sentence and shows '?';
 * InputWordData takes a copy of a placed card's word and sets bIsCorrectWord by comparing strings;
 * SetCorrectBox and SetOXObject then show the verdict. The bIsActive and bIsCorrectWord flags
 * decide which colours, sprite and 12-unit inset each visual method restores. QuizOrdering reads
 * these flags to decide whether the box can be selected or filled, and DOTween drives the hover
 * pulse and the read-aloud fill.
 */
using DG.Tweening;

using Lorleria;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using static UnityEngine.RectTransform;


namespace Diagram
{
    /// <summary>
    /// 단어 문장을 채울 박스 버튼
    /// </summary>
    public class QuizOrderingBox : MonoBehaviour
    {
        /// <summary>
        /// True while the box is selected or holds a wrong word awaiting return. It is false when
        /// the box is empty and unselected or filled correctly.
        /// </summary>
        public bool bIsActive = true;
        public bool bIsSelected;
        public bool bIsCorrectWord;
        public string correctWord;
        public string audioPath;

        [SerializeField] private TextMeshProUGUI textNum;
        [SerializeField] private TextMeshProUGUI textWord;
        [SerializeField] private TextMeshProUGUI textSoundWord;
        [SerializeField] private Image imgMaskSound;
        [SerializeField] private Image imgSoundIcon;
        [SerializeField] private Image imgBgNum;
        [SerializeField] private Image imgBox;
        [SerializeField] private Image imgOX;
        [SerializeField] private Sprite spriteCorrectIcon;
        [SerializeField] private Sprite spriteWrongIcon;

        [SerializeField] private Sprite spriteActive;
        [SerializeField] private Sprite spriteDimed;
        [SerializeField] private Sprite spriteCorrect;
        [SerializeField] private Sprite spriteWrong;

        [SerializeField] private Sprite spriteHover;

        private Color colorCorrect = Extention.hexToColor("#3594FF");
        private Color colorWrong = Extention.hexToColor("#F0414B");
        private Color colorDefault = Extention.hexToColor("#B7B7B7");
        private Color colorActive = Extention.hexToColor("#727272");
        private Color colorHover = Extention.hexToColor("#FFB935");
        private Color colorDim = Extention.hexToColor("#C3C3C3");
        private Color colorActiveFont = Extention.hexToColor("#2E2E2E");

        public DiagramWordItem curWord;

        /// <summary>
        /// Box numbers are shown 1-based, so index 0 displays '1'. The box's own curWord takes the
        /// index as its id.
        /// </summary>
        public void SetData(int _idx, string _strWord, string _audioPath = "")
        {
            textNum.text = (_idx + 1).ToString();

            curWord = new DiagramWordItem("" + _idx, _strWord, null);
            correctWord = _strWord;
            textWord.text = "?";
            textWord.alignment = TextAlignmentOptions.Center;
            audioPath = _audioPath;
            bIsCorrectWord = false;

            SetActiveBox(false);
        }

        public void SetActiveBox(bool _bIsActive)
        {
            bIsActive = _bIsActive;

            imgBgNum.color = (bIsActive) ? colorActive : colorDefault;
            imgBox.sprite = (bIsActive) ? spriteActive : spriteDimed;

            imgBox.color = new Color(1, 1, 1, 1);
            // Active boxes are inset 12 units from the parent on every side; inactive ones fill
            // it.
            imgBox.GetComponent<RectTransform>().offsetMax = new Vector2(bIsActive ? -12 : 0, bIsActive ? -12 : 0);
            imgBox.GetComponent<RectTransform>().offsetMin = new Vector2(bIsActive ? 12 : 0, bIsActive ? 12 : 0);

            textWord.color = (bIsActive) ? colorActiveFont : colorDim;
        }

        public void SetCorrectBox()
        {
            SetOXObject(true);

            // A correct box becomes inactive, which QuizOrdering treats as filled and refuses to
            // select or refill. A wrong box stays active until ReturnWordData clears it.
            bIsActive = !bIsCorrectWord;

            imgBgNum.color = (bIsCorrectWord) ? colorCorrect : colorWrong;
            imgBox.sprite = (bIsCorrectWord) ? spriteCorrect : spriteWrong;

            imgBox.color = new Color(1, 1, 1, 1);
            imgBox.GetComponent<RectTransform>().offsetMax = new Vector2(bIsCorrectWord ? -12 : 0, bIsCorrectWord ? -12 : 0);
            imgBox.GetComponent<RectTransform>().offsetMin = new Vector2(bIsCorrectWord ? 12 : 0, bIsCorrectWord ? 12 : 0);
        }

        public void SetOXObject(bool _bIsShow)
        {
            imgOX.gameObject.SetActive(_bIsShow);

            // The icon follows the current bIsCorrectWord, so this must run after InputWordData.
            imgOX.overrideSprite = bIsCorrectWord ? spriteCorrectIcon : spriteWrongIcon;
        }

        public void ReturnWordData()
        {
            curWord = null;

            bIsActive = false;
            SetActiveBox(bIsActive);

            textWord.text = "?";
            textWord.alignment = TextAlignmentOptions.Center;
            bIsCorrectWord = false;

            Debug.Log("textWord " + textWord.text);
        }

        public void InputWordData(DiagramWordItem _word)
        {
            bIsActive = true;
            SetActiveBox(bIsActive);

            // A new DiagramWordItem is built from the card's id and text. Keeping the card's id
            // lets ReturnOrderingItem find the card later.
            curWord = new DiagramWordItem(_word.strTextBoxId, _word.strWord, null);
            textWord.text = (bIsActive) ? curWord.strWord : "?";
            textWord.alignment = (bIsActive) ? TextAlignmentOptions.Left : TextAlignmentOptions.Center;

            // Correctness is an exact string comparison, so two identical sentences are
            // interchangeable between their boxes.
            bIsCorrectWord = correctWord.Equals(curWord.strWord);

            Debug.Log("textWord " + textWord.text);
        }

        /// <summary>
        /// Pulses an unfilled box: the hover sprite fades in over 0.5 s, then the look for the
        /// current bIsActive is restored.
        /// </summary>
        public void HoverBox()
        {
            if (bIsCorrectWord)
            {
                return;
            }

            imgBgNum.color = colorHover;
            imgBox.sprite = spriteHover;

            imgBox.color = new Color(1, 1, 1, 0);
            imgBox.GetComponent<RectTransform>().offsetMax = new Vector2(-12, -12);
            imgBox.GetComponent<RectTransform>().offsetMin = new Vector2(12, 12);

            imgBgNum.DOColor(colorHover, 0.5f);
            imgBox.DOFade(1, 0.5f)
                .OnComplete(() =>
                {
                    imgBgNum.DOColor((bIsActive) ? colorActive : colorDefault, 0.2f);
                    imgBox.sprite = (bIsActive) ? spriteActive : spriteDimed;
                    imgBox.GetComponent<RectTransform>().offsetMax = new Vector2(bIsActive ? -12 : 0, bIsActive ? -12 : 0);
                    imgBox.GetComponent<RectTransform>().offsetMin = new Vector2(bIsActive ? 12 : 0, bIsActive ? 12 : 0);
                    imgBox.color = new Color(1, 1, 1, 1);
                });
        }

        public void StopHoverBox()
        {
            if (bIsCorrectWord)
            {
                return;
            }

            // DOKill stops the tweens without completing them, so the OnComplete in HoverBox never
            // runs and the resting look is set here instead.
            imgBgNum.DOKill();
            imgBox.DOKill();

            imgBgNum.color = (bIsActive) ? colorActive : colorDefault;
            imgBox.sprite = (bIsActive) ? spriteActive : spriteDimed;
            imgBox.GetComponent<RectTransform>().offsetMax = new Vector2(bIsActive ? -12 : 0, bIsActive ? -12 : 0);
            imgBox.GetComponent<RectTransform>().offsetMin = new Vector2(bIsActive ? 12 : 0, bIsActive ? 12 : 0);
            imgBox.color = new Color(1, 1, 1, 1);
        }

        /// <summary>
        /// Shows a copy of the word under a mask that fills linearly over _time, normally the clip
        /// length. After a 0.2 s delay the mask fades out over 0.2 s, and then the mask and icon
        /// are hidden.
        /// </summary>
        public void SoundBox(float _time = 0.3f)
        {
            Debug.Log($"SoundBox  {_time}");
            imgSoundIcon.gameObject.SetActive(true);

            textSoundWord.text = textWord.text;
            textSoundWord.color = Color.white;

            // The zero-length fade brings the mask to full alpha before the fill starts, since the
            // previous run ended at alpha 0.
            imgMaskSound.DOFade(1, 0)
                .OnComplete(() =>
                {
                    imgMaskSound.gameObject.SetActive(true);
                    imgMaskSound.fillAmount = 0;
                    imgMaskSound.DOFillAmount(1, _time).SetEase(Ease.Linear)
                        .OnComplete(() =>
                        {
                            imgMaskSound.DOFade(0, 0.2f).SetDelay(0.2f)
                                .OnComplete(() =>
                                {
                                    imgMaskSound.fillAmount = 0;
                                    imgMaskSound.gameObject.SetActive(false);
                                    imgSoundIcon.gameObject.SetActive(false);
                                });
                        });
                });
        }

        /// <summary>
        /// Killing the mask tween drops its completion callbacks, so the mask and icon are hidden
        /// directly.
        /// </summary>
        public void StopSoundBox()
        {
            imgMaskSound.fillAmount = 0;
            imgMaskSound.DOKill();
            imgMaskSound.gameObject.SetActive(false);

            imgSoundIcon.gameObject.SetActive(false);
        }
    }
}
