/*
 * Switches a quiz and answer diagram button between active and inactive looks by swapping its
 * sprite and changing the label and arrow colors.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace Lorleria
{
    /// <summary>
    /// 확인문제와 정답 다이어그램 버튼 클래스
    /// </summary>
    public class QuizDiagramBtn : MonoBehaviour
    {
        public Sprite spriteActive;
        public Sprite spriteDeActive;

        public TextMeshProUGUI textLabel;

        public GameObject objGuideQuizDiagram;
        public Image imgBtn;
        public Image imgArrow;

        /// <summary>
        /// 버튼 활성/비활성 해주는 함수
        /// </summary>
        public void SetButtonState( bool _bIsActive )
        {
            Debug.Log( string.Format( "QuizDiagramBtn {0}", _bIsActive ) );
            // overrideSprite is drawn in place of sprite, so the base sprite stays unchanged.
            imgBtn.overrideSprite = (_bIsActive) ? spriteActive : spriteDeActive;

            if (_bIsActive) {
                textLabel.color = Color.white;
                imgArrow.color = Color.white;
            }
            else {
                // Inactive fades alpha to 0.5 over 0.1 seconds. The active branch sets full white
                // at once, which also restores alpha to 1.
                textLabel.DOFade(0.5f, 0.1f);
                imgArrow.DOFade(0.5f, 0.1f);
            }
        }        
    }
}
