/*
 * Drives one selectable word tile whose word color and font are recomputed from two flags,
 * bIsSelected and bIsActive, after every state change. SetData loads a word and resets the tile to
 * active and unselected. imgSelectedBox serves both the selected look (spriteSelect, held opaque)
 * and a hover pulse (spriteHover, tweened), so selecting kills any running pulse before showing
 * the box.
 */
using DG.Tweening;
using Lorleria;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram
{
    public class QuizOrderingItem : MonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshProUGUI textWord;

        [SerializeField] private UnityEngine.UI.Image imgSelectedBox; // 선택시 빛나는 효과

        [SerializeField] private UnityEngine.UI.Image imgMask;

        [SerializeField] private TMPro.TMP_FontAsset fontBold;

        [SerializeField] private TMPro.TMP_FontAsset fontRegular;

        [SerializeField] private UnityEngine.Sprite spriteSelect;

        [SerializeField] private UnityEngine.Sprite spriteHover;

        public bool bIsSelected = false;

        /// <summary>
        /// 비활성화 상태 체크
        /// </summary>
        public bool bIsActive = true;

        public DiagramWordItem curWord;

        //색상

        private Color colorActive = "#1A1A1A".hexToColor();

        private Color colorDefault = "#383838".hexToColor(); //한번도 선택된적 없음

        private Color colorDeactive = "#D6D6D6".hexToColor();

        /// <summary>
        /// Kills any leftover hover tween and restores full opacity first, so a pulse from the
        /// previous word cannot later fade or hide the box; the font chosen here is then
        /// overwritten by SelectedItem(false).
        /// </summary>
        public void SetData(int _idx, string _strWord)
        {
            imgSelectedBox.DOKill();
            imgSelectedBox.color = new Color(1, 1, 1, 1);
            curWord = new DiagramWordItem(_idx.ToString(), _strWord);
            textWord.text = _strWord;
            textWord.font = bIsSelected ? fontBold : fontRegular;
            SelectedItem(false);
            SetActiveItem(true);
        }


        public void OnClickItem(bool _bIsSelected)
        {
            if (!bIsActive) return;
            SelectedItem(_bIsSelected);
        }

        /// <summary>
        /// Deactivating also drops the selection, so an inactive tile is never left selected. Text
        /// color is colorActive when active and selected, colorDefault when active and unselected,
        /// and colorDeactive whenever inactive.
        /// </summary>
        public void SetActiveItem(bool _bIsActive)
        {
            bIsActive = _bIsActive;
            if (!bIsActive)
            {
                bIsSelected = false;
                imgSelectedBox.enabled = false;
            }

            textWord.color = bIsActive == true ? (bIsSelected == true ? colorActive : colorDefault) : colorDeactive;
            textWord.font = bIsSelected ? fontBold : fontRegular;
        }


        public void SelectedItem(bool _bIsSelected)
        {
            bIsSelected = _bIsSelected;
            imgSelectedBox.enabled = bIsSelected;

            // The select sprite is assigned even when deselecting, replacing any hover sprite
            // while the box stays hidden.
            imgSelectedBox.overrideSprite = spriteSelect;

            if (bIsSelected)
            {
                imgSelectedBox.DOKill();
                imgSelectedBox.color = new Color(1, 1, 1, 1);
            }

            textWord.color = bIsActive == true ? (bIsSelected == true ? colorActive : colorDefault) : colorDeactive;
            textWord.font = bIsSelected ? fontBold : fontRegular;
        }

        public void HoverItem()
        {
            imgSelectedBox.enabled = true;
            imgSelectedBox.overrideSprite = spriteHover;

            // Starts transparent, fades in over 0.3 s, fades out over 0.1 s, then hides the box: a
            // 0.4 s pulse.
            imgSelectedBox.color = new Color(1, 1, 1, 0);
            imgSelectedBox.DOFade(1, 0.3f).OnComplete(() =>
            {
                imgSelectedBox.DOFade(0, 0.1f).OnComplete(() => { imgSelectedBox.enabled = false; });
            });

            textWord.color = bIsActive == true ? (bIsSelected == true ? colorActive : colorDefault) : colorDeactive;
            textWord.font = bIsSelected ? fontBold : fontRegular;
        }

        public void StopHoverItem()
        {
            // Without DOKill the fade chain would keep running, and its completion could hide a
            // box that has been selected since.
            imgSelectedBox.DOKill();
            imgSelectedBox.enabled = false;
        }
    }
}
