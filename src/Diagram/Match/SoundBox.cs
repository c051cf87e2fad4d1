/*
 * Shows a sound-highlight sweep over a word. ShowSoundBox copies textWord's text and style into
 * textSoundWord, sweeps imgMaskSound's fill from 0 to 1, then fades and hides the mask.
 * StopSoundBox cancels those tweens and resets the mask at once. Both end by hiding the optional
 * sub-locale box.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram.Match {
	public class SoundBox : MonoBehaviour {
		public TMPro.TextMeshProUGUI textWord;
		public TMPro.TextMeshProUGUI textSoundWord;
		public Image imgMaskSound;
		public float originFontSize = 34f;
		
		// Sub_Locale
		[Header("[ Language Mode ]")]
		public GameObject objSubLocaleBox;
		public TMPro.TextMeshProUGUI textSubLocaleWord;


		private void Awake() {
			 originFontSize = textWord.fontSize;
		}

		public void ShowSoundBox(float _time = 0.3f, bool _bIsShowSubLocale = false) {
			Debug.Log(string.Format("SoundBox  {0}", _time));
			textSoundWord.text      = textWord.text;
			textSoundWord.fontSize  = textWord.fontSize;
			textSoundWord.alignment = textWord.alignment;
			textSoundWord.color     = Color.white;
			if (objSubLocaleBox != null) {
				objSubLocaleBox.SetActive(_bIsShowSubLocale);
			}

			// The zero-length fade makes the mask opaque, and the fill only starts in its
			// completion callback.
			imgMaskSound.DOFade(1, 0).OnComplete(() => {
				imgMaskSound.gameObject.SetActive(true);
				imgMaskSound.fillAmount = 0;
				imgMaskSound.DOFillAmount(1, _time).SetEase(Ease.Linear).OnComplete(() => {
					// With the default timing, a 0.3 s fill is followed by a 0.2 s delay and a 0.2
					// s fade, about 0.7 s in all.
					imgMaskSound.DOFade(0, 0.2f).SetDelay(0.2f).OnComplete(() => {
						imgMaskSound.fillAmount = 0;
						imgMaskSound.gameObject.SetActive(false);
						if (objSubLocaleBox == null) {
							return;
						}
						
						objSubLocaleBox.SetActive(false);
					});
				});
			});
		}


		public void StopSoundBox() {
			// Kills whichever chained tween is running on the mask, so its pending callbacks never
			// run later.
			imgMaskSound.DOKill();
			imgMaskSound.fillAmount = 0;
			imgMaskSound.gameObject.SetActive(false);
			if (objSubLocaleBox == null) {
				return;
			}
			objSubLocaleBox.SetActive(false);
		}
	}
}
