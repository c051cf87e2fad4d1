/*
 * Animates a row of star images to show a score out of a total. SetScore empties every star at
 * once, then a coroutine fills whole stars one after another and partly fills the next star with
 * the remainder.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Lorleria
{
    public class ProgressStarIcon : MonoBehaviour
    {
        public Image[] starImages;
        float durTime = 0.25f;

        public void SetScore(int score, int totalScore) {
            for (int i = 0; i < starImages.Length; i++)
            {
                starImages[i].fillAmount = 0f;
            }

            StartCoroutine(CoShowStar(score, totalScore));
        }

        IEnumerator CoShowStar(int score, int totalScore) {
            int _starIconTotalCount = starImages.Length; // 스타 개수
            int _totalScore = totalScore;
            // Points per star, floored at 1 so the division and modulo below never divide by zero;
            // total 100 with 5 stars gives 20.
            int _scorePerStar = Mathf.Max(1, _totalScore / _starIconTotalCount);

            // With 20 per star, score 47 gives 2 full stars and 7 left over, so the third star
            // fills to 7/20 = 0.35.
            int _showStarCount = score / _scorePerStar;
            int _leftStarCount = score % _scorePerStar;
            float _leftStarFillRate = (float)_leftStarCount / (float)_scorePerStar;

            for (int i = 0; i < _showStarCount; i++)
            {
                // Keeps a score above the total from indexing past the last star.
                if (i < _starIconTotalCount)
                {
                    starImages[i].DOFillAmount(1f, durTime).SetEase(Ease.Linear);
                    yield return new WaitForSeconds(durTime);
                }
            }

            if (_leftStarCount != 0 && _showStarCount < _starIconTotalCount)
            { // 나머지 점수 표시
                // The partial star's tween time scales with its fill, so a 0.35 fill takes 0.25 *
                // 0.35 = 0.0875 s.
                float timeForLeftStar = durTime * _leftStarFillRate;
                starImages[_showStarCount].DOFillAmount(_leftStarFillRate, timeForLeftStar).SetEase(Ease.Linear);
            }
        }
    }
}
