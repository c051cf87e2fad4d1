/*
 * Shows one answer option in a set of visual states: default, correct and wrong for the list form,
 * and default, correct, wrong and dimmed for the true/false form. The state is carried by the
 * background sprite and its alpha, the mark icon, and the sentence's font, size and colour. Every
 * method except SetDefaultExample fades the background in over 0.2 s. CheckExamTextLine sets the
 * label alignment from the sentence's line count.
 */
using DG.Tweening;
using Lorleria;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram
{
    public class QuizComprehensionItem : MonoBehaviour
    {
        public Image imgBg;

        public TextMeshProUGUI textNo;

        public TextMeshProUGUI textSentence;

        public Image imgOX;

        public Sprite spriteCorrectBG;

        public Sprite spriteCorrectIcon;

        public Sprite spriteWrongBG;

        public Sprite spriteWrongIcon;

        public Sprite spriteDefaulBG;

        public Sprite spriteDefaulIcon;

        public Sprite spriteGrayBG;

        [SerializeField]
        private TMP_FontAsset fontBold;

        [SerializeField]
        private TMP_FontAsset fontMedium;

        /// <summary>
        /// Set by the quiz loader; decides whether a click on this option counts as correct.
        /// </summary>
        public bool bIsCorrect;

        public void SetDefaultExample()
        {
            Debug.Log("SetDefaultExample");
            // The background fades to alpha 0 with zero duration, so it vanishes at once, and the
            // icon is hidden. The bg override sprite is left as it was, but it cannot be seen at
            // alpha 0.
            imgOX.gameObject.SetActive(value: false);
            Transform transform = imgBg.transform;
            Vector3 localScale = transform.localScale;
            localScale.x = 1f;
            transform.localScale = localScale;
            textSentence.font = fontMedium;
            DOTweenModuleUI.DOFade(imgBg, 0f, 0f);
        }

        public void SetCorrectExample()
        {
            Debug.Log("SetCorrectExample");
            imgBg.overrideSprite = spriteCorrectBG;
            imgOX.gameObject.SetActive(value: true);
            imgOX.overrideSprite = spriteCorrectIcon;
            textSentence.font = fontBold;
            DOTweenModuleUI.DOFade(imgBg, 1f, 0.2f);
        }

        public void SetWrongExample()
        {
            imgBg.overrideSprite = spriteWrongBG;
            imgOX.gameObject.SetActive(value: true);
            imgOX.overrideSprite = spriteWrongIcon;
            textSentence.font = fontBold;
            DOTweenModuleUI.DOFade(imgBg, 1f, 0.2f);
        }

        public void CheckExamTextLine()
        {
            // Reads lineCount from the last text mesh update, so callers wait a frame after a font
            // change. One line centres the label vertically with the text; two or more pins it to
            // the top.
            if (textSentence.textInfo.lineCount == 1)
            {
                textNo.alignment = TextAlignmentOptions.Left;
            }
            else
            {
                textNo.alignment = TextAlignmentOptions.TopLeft;
            }
        }

        public void SetDefault_TrueFalse()
        {
            Debug.Log("SetDefault_TrueFalse");
            imgOX.gameObject.SetActive(value: true);
            imgOX.sprite = spriteDefaulIcon;
            // SetNativeSize resizes the icon to match the sprite just assigned.
            imgOX.SetNativeSize();
            Transform transform = imgBg.transform;
            Vector3 localScale = transform.localScale;
            localScale.x = 1f;
            transform.localScale = localScale;
            textSentence.fontSize = 48f;
            textSentence.font = fontMedium;
            textSentence.color = Extention.hexToColor("#1A1A1A");
            imgBg.overrideSprite = spriteDefaulBG;
            DOTweenModuleUI.DOFade(imgBg, 1f, 0.2f);
        }

        public void SetCorrect_TrueFalse()
        {
            Debug.Log("SetCorrect_TrueFalse");
            imgBg.overrideSprite = spriteCorrectBG;
            imgOX.gameObject.SetActive(value: true);
            imgOX.sprite = spriteCorrectIcon;
            imgOX.SetNativeSize();
            textSentence.fontSize = 64f;
            textSentence.font = fontBold;
            textSentence.color = Extention.hexToColor("#3594FF");
            imgBg.overrideSprite = spriteCorrectBG;
            DOTweenModuleUI.DOFade(imgBg, 1f, 0.2f);
        }

        public void SetWrong_TrueFalse()
        {
            Debug.Log("SetWrong_TrueFalse");
            imgBg.overrideSprite = spriteWrongBG;
            imgOX.gameObject.SetActive(value: true);
            imgOX.sprite = spriteWrongIcon;
            imgOX.SetNativeSize();
            // The position is saved before the punch and restored when it completes, so the icon
            // ends exactly where it started.
            Vector3 _originPos = imgOX.transform.localPosition;
            // Shakes the icon sideways by up to 10 units for one second.
            imgOX.transform.DOPunchPosition(Vector3.right * 10f, 1f).OnComplete(delegate
            {
                imgOX.transform.localPosition = _originPos;
            });
            textSentence.fontSize = 48f;
            textSentence.font = fontBold;
            textSentence.color = Extention.hexToColor("#FD4852");
            imgBg.overrideSprite = spriteWrongBG;
            DOTweenModuleUI.DOFade(imgBg, 1f, 0.2f);
        }

        public void SetDimmed_TrueFalse()
        {
            Debug.Log("SetDimmed_TrueFalse");
            imgBg.overrideSprite = spriteGrayBG;
            imgOX.gameObject.SetActive(value: true);
            // The dimmed state shows the default icon on the grey background, with the text at 48
            // and the medium font.
            imgOX.sprite = spriteDefaulIcon;
            imgOX.SetNativeSize();
            textSentence.fontSize = 48f;
            textSentence.font = fontMedium;
            textSentence.color = Extention.hexToColor("#C3C3C3");
            imgBg.overrideSprite = spriteGrayBG;
            DOTweenModuleUI.DOFade(imgBg, 1f, 0.2f);
        }
    }
}
