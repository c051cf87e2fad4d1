/*
 * Drives one answer box in a word diagram. It holds the expected word, shows "?" until a word-bank
 * word is placed, judges the word by trimmed comparison and switches sprites, colors and text to
 * match. Awake caches the RectTransform and reads style tokens from ancestor object names, then
 * SetData stores the answer and the box's own name-encoded alignment, and the input methods depend
 * on both. After a text change, vertical boxes resize in CoBoxSize, sentence boxes wrap word by
 * word in CoInputWordInSentence, and most paths then reposition through a registered
 * DiagramLayoutTextBoxGrp or, without one, refresh the attached connect lines. Hover, highlight
 * and sound effects are DOTween chains on imgBox and imgMaskSound, and the Stop methods kill them
 * without completion and reset the visuals directly.
 */
using Lorleria;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram{
    public class DiagramTextBox : MonoBehaviour {
        // 해당 텍스트 박스의 연결된 라인 정보들
        public List<DiagramConnectLine> connectLines = new List<DiagramConnectLine>();

        /// <summary>
        /// Filled image whose fillAmount sweeps from 0 to 1 in the masked variant of HoverBox.
        /// </summary>
        [SerializeField, Header("[ BoxMode ]")]
        Image imgMask;
        /// <summary>
        /// Frame image whose sprite and color encode the state: active, dimmed, correct, wrong or
        /// hover. Every state except dimmed insets its RectTransform by 12 units on each side, and
        /// dimmed fills the whole rect.
        /// </summary>
        public Image imgBox;
        [SerializeField]
        Sprite spriteActive;
        [SerializeField]
        Sprite spriteDimed;
        [SerializeField]
        Sprite spriteCorrect;
        [SerializeField]
        Sprite spriteWrong;
        [SerializeField]
        Sprite spriteHover;

        [SerializeField]
        TMP_FontAsset fontBold;
        /// <summary>
        /// Font given to sentence boxes that SetNotUseTextBox turns into plain labels.
        /// </summary>
        [SerializeField]
        TMP_FontAsset fontRegular;
       
        [Header("[ Common ]")]    
        public TextMeshProUGUI textWord;

        [Header("[ TextBox Mode ]")]
        public bool bEnableTextBoxMode = true;

        public string id;
        /// <summary>
        /// Expected answer stored by SetData. Every correctness check compares it, trimmed, with
        /// the placed word, so it must be set before any input method runs, and SetNotUseTextBox
        /// shows it as the label text.
        /// </summary>
        public string correctWord;
        /// <summary>
        /// Translation that SoundBox shows in the sub-locale box in EnKr mode, or "[ Empty ]" when
        /// null or empty. ForceLocaleWordData writes it, and so does SetOverrideWordData in locale
        /// mode.
        /// </summary>
        public string localeWord;
        public string audioPath;

        /// <summary>
        /// Text color that SetCorrectBox gives a box judged correct.
        /// </summary>
        private Color colorCorrect = "#0A95FF".hexToColor();
        /// <summary>
        /// Label text color used by SetNotUseTextBox; a -color- token in an ancestor name replaces
        /// the inspector value during Awake.
        /// </summary>
        [SerializeField]
        private Color colorNotUseTextBox = Color.black;
        /// <summary>
        /// Text colors for the active and dimmed states; SetData also draws the "?" placeholder in
        /// the dimmed color.
        /// </summary>
        private Color colorActive = "#717171".hexToColor();
        [HideInInspector]
        private Color colorDim = "#C3C3C3".hexToColor();

        
        /// <summary>
        /// A value of -1 means no font size override. A -fontsize-Npt token in an ancestor name
        /// sets N, and SetNotUseTextBox applies it after saving the current size into
        /// fontsizeOrigin.
        /// </summary>
        public int fontSizeNotUseTextBox = -1;
        /// <summary>
        /// Size restored on legend boxes whenever a word is input. SetNotUseTextBox may overwrite
        /// it with the size that was in place before its override.
        /// </summary>
        public int fontsizeOrigin = 34;

        /// <summary>
        /// Child alignment that SetNotUseTextBox pushes onto the parent HorizontalLayoutGroup, only
        /// when an -alignment(...) token has set bIsChangeParentAlignmentNotUseTextBox.
        /// </summary>
        public TextAnchor horizontalNotUseTextBox = TextAnchor.MiddleCenter; 
        // 텍스트 박스에 들어있는 단어 정보
        public DiagramWordItem curWord;

        // TextBox 유형
        public bool bIsLegendBoxGrp;
        /// <summary>
        /// Sentence boxes wrap their word across lines in CoInputWordInSentence and ask
        /// connectedSentenceBox to re-check its width.
        /// </summary>
        public bool bIsSentenceGrp;
        /// <summary>
        /// Number boxes show the value given to SetData directly, and SetActiveBox only records
        /// their flag.
        /// </summary>
        public bool bIsNumberBox;
        /// <summary>
        /// Vertical boxes size themselves through LayoutElement, ContentSizeFitter and
        /// VerticalLayoutGroup, mainly in CoBoxSize; the other paths use HorizontalLayoutGroup
        /// padding.
        /// </summary>
        public bool bIsVerticalBox;

        /// <summary>
        /// Quiz boxes skip reading style tokens from ancestor names. Awake reads this flag, so it
        /// has to be set on the object beforehand.
        /// </summary>
        public bool bIsQuiz;

        /// <summary>
        /// When set, InputWordData hands off to InputLocalWordData and SetOverrideWordData also
        /// writes localeWord.
        /// </summary>
        public bool bIsLocaleMode;

        [Header("[ Line Position ]")]
        public bool bIsLineTop;
        public bool bIsLineBottom;
        public bool bIsLineLeft;
        public bool bIsLineRight;
        public Transform tfPosTop;
        public Transform tfPosBottom;
        public Transform tfPosRight;
        public Transform tfPosLeft;

        /// <summary>
        /// Recomputed on every word input. While it is true, HoverBox and StopHoverBox do nothing,
        /// and SetCorrectBox shows the correct sprite and color.
        /// </summary>
        public bool bIsCorrectWord;
        /// <summary>
        /// True while a word is placed. Hover and sound effects read it to pick the active or
        /// dimmed sprite when they end.
        /// </summary>
        public bool bIsActive;
        /// <summary>
        /// Authored text color, captured in Awake; SetCorrectBox falls back to it for wrong
        /// answers.
        /// </summary>
        private Color colorOrigin;
        /// <summary>
        /// Background tint for SetNotUseTextBox. With zero alpha and a name containing -left or
        /// -right, the label also loses its side padding.
        /// </summary>
        public Color colorNotUseTextBoxBg;

        /// <summary>
        /// Applies the active or dimmed look. Because it ends with StopSoundBox, every state change
        /// cancels a running sound sweep.
        /// </summary>
        public void SetActiveBox( bool _bIsActive )
        {
            bIsActive = _bIsActive;
            if (bIsNumberBox)return; 

            // 활성/비활성 이미지 설정
            imgBox.sprite = bIsActive ? spriteActive : spriteDimed;
            imgBox.color = new Color(1, 1, 1, 1);
            // The active frame is inset 12 units from each edge (offsetMin +12, offsetMax -12),
            // while the dimmed frame covers the whole rect.
            imgBox.GetComponent<RectTransform>().offsetMax = new Vector2(bIsActive ? -12 : 0, bIsActive ? -12 : 0);
            imgBox.GetComponent<RectTransform>().offsetMin = new Vector2(bIsActive ? 12 : 0, bIsActive ? 12 : 0);

            // 활성/비활성 텍스트 색상 변경
            textWord.color = bIsActive ? colorActive : colorDim;
            StopSoundBox();
        }        

        /// <summary>
        /// Shows the verdict for the current word. A correct box gets the correct sprite and
        /// colorCorrect text and becomes inactive; a wrong box gets the wrong sprite, stays active
        /// and returns to colorOrigin text.
        /// </summary>
        public void SetCorrectBox()
        {
            bIsActive = !bIsCorrectWord;
            Debug.Log($"SetCorrectBox {textWord.text} bIsCorrectWord {bIsCorrectWord}");
            imgBox.sprite = bIsCorrectWord ? spriteCorrect : spriteWrong;
            imgBox.color = new Color(1, 1, 1, 1);


            imgBox.GetComponent<RectTransform>().offsetMax = new Vector2( -12, -12 );
            imgBox.GetComponent<RectTransform>().offsetMin = new Vector2( 12, 12 );

            textWord.color = bIsCorrectWord ? colorCorrect : colorOrigin;
        }

        /// <summary>
        /// Plays a one-off hover flash, then settles on the active or dimmed sprite; correct boxes
        /// ignore it. Without the mask the sequence is: fade in over 0.3 s, wait 0.2 s, fade out
        /// over 0.2 s, then the state sprite rises from alpha 0.3 to 1 over 0.3 s, about 1 s in
        /// all.
        /// </summary>
        public void HoverBox( bool _bIsMaskEffect = false )
        {
            // 정답 박스면 리턴
            if ( bIsCorrectWord ) return;
            // 이미지 변경
            imgBox.sprite = spriteHover;
            // Starts fully transparent so the unmasked branch can fade the hover sprite in.
            imgBox.color = new Color( 1, 1, 1, 0 );

            imgBox.GetComponent<RectTransform>().offsetMax = new Vector2(-12, -12);
            imgBox.GetComponent<RectTransform>().offsetMin = new Vector2( 12, 12 );

			// Masked variant: the box turns opaque at once and imgMask fills over 0.3 s. After a
			// 0.2 s wait the box fades out in 0.1 s, then the state sprite rises from alpha 0.5,
			// about 0.9 s in all.
			if ( _bIsMaskEffect )
			{
                imgBox.color = new Color(1, 1, 1, 1);
                imgMask.fillAmount = 0;

                imgMask.DOFillAmount(1, 0.3f).SetEase( Ease.Linear ).OnComplete( ()=> 
                {
                    imgBox.DOFade( 0, 0.1f ).SetDelay( 0.2f ).OnComplete( ()=> 
                    {
                        imgBox.color = new Color(1, 1, 1, 0.5f);
                        // bIsActive is read when this callback runs, so a state change during the
                        // effect decides the final sprite.
                        imgBox.sprite = bIsActive ? spriteActive : spriteDimed;
                        imgBox.GetComponent<RectTransform>().offsetMax = new Vector2(bIsActive ? -12 : 0, bIsActive ? -12 : 0);
                        imgBox.GetComponent<RectTransform>().offsetMin = new Vector2(bIsActive ? 12 : 0, bIsActive ? 12 : 0);
                        imgBox.DOFade( 1, 0.3f );
                    });
                });
            }
            else
            {
                imgBox.DOFade( 1, 0.3f ).OnComplete( ()=> 
                {
                    imgBox.DOFade( 0, 0.2f ).SetDelay( 0.2f ).OnComplete( ()=> 
                    {
                        imgBox.color = new Color(1, 1, 1, 0.3f);
                        imgBox.sprite = bIsActive ? spriteActive : spriteDimed;
                        imgBox.GetComponent<RectTransform>().offsetMax = new Vector2(bIsActive ? -12 : 0, bIsActive ? -12 : 0);
                        imgBox.GetComponent<RectTransform>().offsetMin = new Vector2(bIsActive ? 12 : 0, bIsActive ? 12 : 0);
                        imgBox.DOFade( 1, 0.3f );
                    });
                });
            }
        }

		/// <summary>
		/// Cancels a hover flash. DOKill(false) drops the tweens without running their completion
		/// callbacks, so the state sprite, insets and full opacity are restored here instead;
		/// correct boxes are left untouched.
		/// </summary>
		public void StopHoverBox()
		{
			if ( bIsCorrectWord ) return;
            imgBox.DOKill( false );
            // 이미지 변경
            imgBox.sprite = bIsActive ? spriteActive : spriteDimed;
            imgBox.GetComponent<RectTransform>().offsetMax = new Vector2( bIsActive ? -12 : 0, bIsActive ? -12 : 0 );
            imgBox.GetComponent<RectTransform>().offsetMin = new Vector2( bIsActive ? 12 : 0, bIsActive ? 12 : 0 );
            imgBox.color = new Color( 1, 1, 1, 1 );
		}
		/// <summary>
		/// Shows the active sprite for 0.3 s, then the dimmed one; offsets and color stay as they
		/// are.
		/// </summary>
		public void WrongAction() 
        {
            imgBox.sprite = spriteActive;
            DOVirtual.DelayedCall( 0.3f, () => {
                imgBox.sprite = spriteDimed;
            } );
        }

        /// <summary>
        /// Sweeps a white copy of the text across the box. The overlay copies the main text, size
        /// and alignment, then imgMaskSound fills from 0 to 1 over _time seconds, waits 0.2 s,
        /// fades out over 0.2 s and hides. In EnKr mode the sub-locale box shows localeWord over
        /// the same span.
        /// </summary>
        public void SoundBox( float _time = 0.3f )
        {
            Debug.Log($"SoundBox  {_time}");
            textSoundWord.text = textWord.text;
            textSoundWord.enableAutoSizing = textWord.enableAutoSizing;
            textSoundWord.fontSize = textWord.fontSize;
            textSoundWord.alignment = textWord.alignment;

            if (bIsVerticalBox)
            {
                // Copies this box's own layout padding onto the overlay so the two texts line up.
                // The box must carry the same layout group type it is read from, and nothing is
                // copied when the overlay has no such group.
                if (imgMaskSound.GetComponent<VerticalLayoutGroup>() != null)
                {
                    int left =  GetComponent<VerticalLayoutGroup>().padding.left;
                    int right =  GetComponent<VerticalLayoutGroup>().padding.right;
                    int top =  GetComponent<VerticalLayoutGroup>().padding.top;
                    int bottom =  GetComponent<VerticalLayoutGroup>().padding.bottom;

                    imgMaskSound.GetComponent<VerticalLayoutGroup>().padding.left = left;
                    imgMaskSound.GetComponent<VerticalLayoutGroup>().padding.right = right;
                    imgMaskSound.GetComponent<VerticalLayoutGroup>().padding.top = top;
                    imgMaskSound.GetComponent<VerticalLayoutGroup>().padding.bottom = bottom;
                }
            }
            else
            {
                if (imgMaskSound.GetComponent<HorizontalLayoutGroup>() != null)
                {
                    int left =  GetComponent<HorizontalLayoutGroup>().padding.left;
                    int right =  GetComponent<HorizontalLayoutGroup>().padding.right;
                    int top =  GetComponent<HorizontalLayoutGroup>().padding.top;
                    int bottom =  GetComponent<HorizontalLayoutGroup>().padding.bottom;

                    imgMaskSound.GetComponent<HorizontalLayoutGroup>().padding.left = left;
                    imgMaskSound.GetComponent<HorizontalLayoutGroup>().padding.right = right;
                    imgMaskSound.GetComponent<HorizontalLayoutGroup>().padding.top = top;
                    imgMaskSound.GetComponent<HorizontalLayoutGroup>().padding.bottom = bottom;
                }
            }

            textSoundWord.color = Color.white;
            // A zero-length fade restores the full alpha left by an earlier fade-out, and the
            // sweep starts from its completion callback.
            imgMaskSound.DOFade( 1, 0f ).OnComplete( ()=> { 
                imgMaskSound.gameObject.SetActive( true );
                imgMaskSound.fillAmount = 0;
                imgMaskSound.DOFillAmount( 1, _time ).SetEase( Ease.Linear ).OnComplete( () => {
                    imgMaskSound.DOFade( 0, 0.2f ).SetDelay( 0.2f ).OnComplete( () => {
                        imgMaskSound.fillAmount = 0;
                        imgMaskSound.gameObject.SetActive( false );
                        if ( objSubLocaleBox != null ) 
                        {
                            // Hiding at the end applies only in EnKr mode; in other modes the box
                            // was already hidden below, and this return leaves only the callback.
                            if (languageMode != EnumTypes.DiagramLanguageMode.EnKr) return;
                            objSubLocaleBox.SetActive(false);
                        }
                    } );
                } );
            } );
            // Runs in the same call that schedules the sweep, so the translation appears before
            // the fill begins.
            if ( objSubLocaleBox != null ) 
            {
                if (languageMode == EnumTypes.DiagramLanguageMode.EnKr)
                {
                    objSubLocaleBox.SetActive(true);
                    textSubLocaleWord.text = localeWord;
                    textSubLocaleWord.text = string.IsNullOrEmpty(localeWord) ? "[ Empty ]" : localeWord;
                }
                else
                { 
                    objSubLocaleBox.SetActive(false);
                }

            }
        }

        /// <summary>
        /// Stops the sweep without completion callbacks, so the end-of-sweep cleanup happens here,
        /// and the sub-locale box is hidden in every language mode.
        /// </summary>
        public void StopSoundBox()
        {
            imgMaskSound.DOKill( false );
            imgMaskSound.fillAmount = 0;
            imgMaskSound.gameObject.SetActive( false );
            
            if ( objSubLocaleBox != null ) 
            {
                objSubLocaleBox.SetActive(false);
            }
        }
        
        /// <summary>
        /// Pauses every tween targeting imgMaskSound; ResumeSoundBox continues a paused sweep from
        /// where it stopped.
        /// </summary>
        public void PauseSoundBox()
        {
            imgMaskSound.DOPause();
        }

        public void ResumeSoundBox()
        {
            imgMaskSound.DOPlay();
        }

        /// <summary>
        /// Shows the hover sprite opaque for 1 s, fades it out over 0.2 s, then switches to the
        /// opaque correct sprite. bIsCorrectWord is not changed.
        /// </summary>
        public void ShowHighlightTextBox()
        {
            imgBox.sprite = spriteHover;
            imgBox.GetComponent<RectTransform>().offsetMax = new Vector2(-12, -12);
            imgBox.GetComponent<RectTransform>().offsetMin = new Vector2( 12, 12 );
            imgBox.color = new Color( 1, 1, 1, 1 );
            imgBox.DOFade( 0, 0.2f ).SetDelay( 1f ).OnComplete( ()=> 
            {
                imgBox.color = new Color(1, 1, 1, 1);
                imgBox.sprite = spriteCorrect; 
                imgBox.GetComponent<RectTransform>().offsetMax = new Vector2(-12, -12);
                imgBox.GetComponent<RectTransform>().offsetMin = new Vector2( 12, 12 );
            });
        }
        /// <summary>
        /// Cached in Awake. SetData, CoBoxSize, the sentence wrap and SetPivotBox all read it, so
        /// they need Awake to have run first.
        /// </summary>
        private RectTransform rectTf;


        #region Vertical_Box
        [SerializeField, Header("[ Sound ]")]
        public TextMeshProUGUI textSoundWord;
        /// <summary>
        /// Filled image driven by SoundBox; its fillAmount is the sweep progress.
        /// </summary>
        public Image imgMaskSound;
        [SerializeField]
        public float fMinHeight;
        [SerializeField]
        float fMinWidth;
        /// <summary>
        /// Width cap for a correct word in a vertical box, taken from the box width in SetData and
        /// never below fMinWidth. fMaxWidthInDiagram is the cap for a wrong word and is not
        /// assigned in this class.
        /// </summary>
        public float fMaxWidth;
        public float fMaxWidthInDiagram;
        #endregion


        #region 단어 연결 관계 변수
		public QuizVocabularyItem linkVocaItem = null;
        #endregion
        
        
        #region 문장에 관련 변수
        /// <summary>
        /// SetData clears it, so sentence boxes only report width changes once it is assigned again
        /// after SetData.
        /// </summary>
        public DiagramSentenceBox connectedSentenceBox;
        #endregion

		// 전체 사운드 재생 여부
		public bool bIsCompleteSound = false;

        /// <summary>
        /// SetData resets it to 0 for each new answer.
        /// </summary>
        public int wrongCnt = 0;

		/// <summary>
		/// Caches layout measurements before any data arrives; fMinWidth and fMinHeight come from
		/// LayoutElement only for vertical boxes. Style tokens come from the nearest ancestor named
		/// textboxGrps, and legend mode depends only on the direct parent's name containing
		/// prefab-legend.
		/// </summary>
		void Awake()
        {
            rectTf = GetComponent<RectTransform>();

            if (bIsVerticalBox)
            {
                fMinWidth = GetComponent<LayoutElement>().minWidth;
                fMinHeight = GetComponent<LayoutElement>().minHeight;
            }

            // Saved before SetData dims the text, so wrong answers can fall back to the authored
            // color.
            colorOrigin = textWord.color;
            Transform tfParent = this.transform.parent;
            FindTextboxGrpsDataRecursive(tfParent);
            
            bIsLegendBoxGrp = tfParent.name.Contains("prefab-legend"); 
            if ( bIsLegendBoxGrp )
            {
                textWord.fontSize = 34;
            }
        }

        /// <summary>
        /// Alignment for a placed word. SetData sets it from the object name and keeps the previous
        /// value when there is no -textalignment( token or no row word.
        /// </summary>
        TextAlignmentOptions activeTextAlignmentOptions = TextAlignmentOptions.Center;
        
        /// <summary>
        /// 풀이 정답 값으로 텍스트 상자 데이터 설정
        /// </summary>
        /// <param name="_word"></param>
        public void SetData(string _word)
        {
            // Resets per-answer state and stores the answer. Number boxes display the answer as
            // given; other boxes show a dimmed, mid-line "?" until a word is input.
            connectedSentenceBox = null;
            wrongCnt = 0;
            if ( bIsNumberBox ) 
			{
                textWord.text = _word;
                correctWord = _word; 
                Debug.Log("textWord " + textWord.text);
                return;
            } 
           
            correctWord = _word;

            textWord.color = colorDim;
            textWord.text = "?";
            textWord.alignment = TextAlignmentOptions.Midline;

            if (bIsVerticalBox)
            {
                // The current width becomes the correct-answer cap for CoBoxSize. For example,
                // with fMinWidth 120, width 180 gives fMaxWidth 180 and width 100 gives 120.
                fMaxWidth = rectTf.sizeDelta.x;
                if (fMaxWidth <= fMinWidth) fMaxWidth = fMinWidth;
                rectTf.sizeDelta = new Vector2(fMaxWidth, fMinHeight);
                transform.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
            Debug.Log("textWord " + textWord.text);

            string dataName = this.name;
            // Reads a name token such as -textalignment(upper-right). The token is 15 characters
            // long, so the text up to the next ")" is read. The row comes from upper, middle or
            // lower, and the column from center, otherwise right, otherwise left, so upper-right
            // gives TopRight and middle alone gives Left.
            if(dataName.Contains("-textalignment("))
			{
                int iStartIdx = dataName.IndexOf(("-textalignment("), 0); 
				int iEndIdx = dataName.IndexOf( ")", iStartIdx + 15 );
				string alignment = dataName.Substring( iStartIdx + 15, iEndIdx - (iStartIdx + 15));
				Debug.Log("_strAlignment " + alignment);
                if (alignment.Contains("upper"))
                {
                    activeTextAlignmentOptions = alignment.Contains("center") ? TextAlignmentOptions.Top : alignment.Contains("right") ? TextAlignmentOptions.TopRight : TextAlignmentOptions.TopLeft;
                }
                else if (alignment.Contains("middle"))
                {
                    activeTextAlignmentOptions = alignment.Contains("center") ? TextAlignmentOptions.Center : alignment.Contains("right") ? TextAlignmentOptions.Right : TextAlignmentOptions.Left;
                }
                else if (alignment.Contains("lower"))
                {
                    activeTextAlignmentOptions = alignment.Contains("center") ? TextAlignmentOptions.Bottom : alignment.Contains("right") ? TextAlignmentOptions.BottomRight : TextAlignmentOptions.BottomLeft;
                }

				Debug.Log($"center {alignment.Contains("center")}" );
                Debug.Log($"right {alignment.Contains("right")}" );
			}

            // A -textlinewide- token sets line spacing to -36 on both the text and the sound
            // overlay so they keep matching; vertical boxes also get 1 unit of bottom padding.
            if (dataName.Contains("-textlinewide-"))
            {
                textWord.lineSpacing = -36f;
                textSoundWord.lineSpacing = -36f;

                if (bIsVerticalBox)
                {
                    transform.GetComponent<VerticalLayoutGroup>().padding.bottom = 1;
                }
            }
        }

        /// <summary>
        /// 단어 선택 해제 상태로 텍스트 박스 원상 복구 
        /// </summary>
        public void ReturnWordData()
        {
            // Vertical boxes return to 20 units of side padding and content-fitted width. Alpha
            // goes back to 1, which CoBoxSize sets to 0 while it measures.
            if (bIsVerticalBox)
            {
                transform.GetComponent<VerticalLayoutGroup>().padding.left = 20;
                transform.GetComponent<VerticalLayoutGroup>().padding.right = 20;
                transform.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
                rectTf.GetComponent<CanvasGroup>().alpha = 1f;
            }

            curWord = null;
            // Clearing bIsActive here and bIsCorrectWord below makes a running
            // CoInputWordInSentence break out of its word loop at the next word.
            bIsActive = false;
            SetActiveBox(bIsActive);
            textWord.text = "?";
            textWord.alignment = TextAlignmentOptions.Midline;

            bIsCorrectWord = false;

            // Repositions through the layout group when one is registered, otherwise refreshes
            // this box's own lines after a short delay.
            if (diagramLayoutTextBoxGrp != null)
            {
                diagramLayoutTextBoxGrp.RefleshPosTextboxes();
            }
            else
            {
                RefleshConnectLines();
            }
            Debug.Log("textWord " + textWord.text);

            // Sentence boxes also ask their sentence to re-check its line width once the text has
            // shrunk to "?".
            if (bIsSentenceGrp)// 문장 도식화 StoryBook 
            { 
                if (connectedSentenceBox != null)
                {
                    connectedSentenceBox.CheckLineWidth();
                }
            }
        }
        /// <summary>
        /// 단어 데이터 입력
        /// </summary>
        /// <param name="_word"></param>
        public void InputWordData(WordBankItem _word, Action _onComplte, int _maxNumWordCharacter = 37)
        {
            // Places a word-bank word. Locale boxes delegate to InputLocalWordData, sentence boxes
            // wrap it in CoInputWordInSentence, vertical boxes resize in CoBoxSize, and the rest
            // refresh layout at once. _onComplte runs after the wrap or resize finishes, or
            // synchronously on the plain path.
            Debug.Log("<color=green>InputWordData " + _word.strWord + "</color>");
            if( bIsLocaleMode )
			{
                Debug.Log("<color=green>bIsLocaleMode " +  _word.strWord + " " + _word.strLocaleWord + "</color>");
                InputLocalWordData( _word, _onComplte, _maxNumWordCharacter );
                return;
			}
            // Restores the size that Awake or SetNotUseTextBox changed on legend boxes.
            if (bIsLegendBoxGrp) textWord.fontSize = fontsizeOrigin;
            bIsActive = true;
            SetActiveBox(bIsActive);
            
            // Keeps the word-bank id; the locale slot stays empty on this path.
            curWord = new DiagramWordItem(_word.id, _word.strWord, null);
			if ( bIsSentenceGrp )
			{ 
				StartCoroutine(CoInputWordInSentence( _word.strWord, _onComplte, _maxNumWordCharacter ));
                return;
			}

            textWord.text = bIsActive ? curWord.strWord : "?";
            textWord.alignment =  activeTextAlignmentOptions;
            // Correctness is a trimmed, case-sensitive ordinal match: the answer "cat" matches a
            // placed " cat " but not "Cat".
            bIsCorrectWord = correctWord.Trim().Equals(curWord.strWord.Trim());
            
            if (bIsVerticalBox)
            {
                // A correct word may grow to the box's own width cap, while a wrong one is limited
                // to fMaxWidthInDiagram.
                StartCoroutine(CoBoxSize(bIsCorrectWord ? fMaxWidth : fMaxWidthInDiagram , _onComplte));
            }
            else
            {
				if ( diagramLayoutTextBoxGrp != null )
				{
                    diagramLayoutTextBoxGrp.RefleshPosTextboxes();
				}
				else
				{
                    RefleshConnectLines();
				}
                if ( _onComplte != null )
                {
                    _onComplte();
                }  
            }
            Debug.Log("textWord " + textWord.text);
        }
        // scrollbook 문장 도식화인 경우 단어 데이터 입력
        IEnumerator CoInputWordInSentence( string inputWord,  Action _onComplte, int _maxNumWordCharacter = 37)
		{
			// Builds the text one space-separated word at a time and waits a frame after each so
			// TextMeshPro and the layout report the new width. Once the box is at least as wide as
			// its grandparent, a line break goes in before that word. With a grandparent 300 wide
			// and widths 100, 200 and 320 after "a", "a big" and "a big dog", the result is "a big
			// \ndog ".
			string strWord = "";
			bool _bIsNewLine = false;
            Debug.Log( $"inputWord {inputWord} _maxNumWordCharacter {_maxNumWordCharacter}" );

			string[] _words = inputWord.Split(' ');
			foreach ( var _item in _words )
			{
                // Stops early when ReturnWordData has reset the box during one of the waits.
                if ( !bIsCorrectWord && !bIsActive ) break;
                

                Debug.Log("_words _item " + _item );
				textWord.text = strWord + _item + " ";
                yield return null;
                float curWidth = rectTf.GetComponent<RectTransform>().rect.width;
                float parentWidth = rectTf.parent.GetComponent<RectTransform>().rect.width;
                float parentOfParentWidth = rectTf.parent.parent.GetComponent<RectTransform>().rect.width;

                Debug.Log( $"pWidth {parentWidth} ppWidth {parentOfParentWidth}" );

                // Only the grandparent width limits a line. A first word that already overflows
                // gets a leading line break.
                if ( curWidth >= parentOfParentWidth )
				{
					strWord = strWord + "\n" + _item + " ";
					_bIsNewLine = true;
					textWord.text = strWord;

                    Debug.Log( $"_bIsNewLine {_bIsNewLine} {parentWidth} >= {parentOfParentWidth} _strWord {strWord}" );
				}
				else
				{
					strWord = strWord + _item + " ";
				}
			}
            Debug.Log( $"_bIsNewLine {_bIsNewLine} {strWord}" );
            // Writes the wrapped result, or "?" once the box has been reset. bIsCorrectWord here
            // still reflects the previous word, because it is recomputed further down.
            if ( !bIsCorrectWord)
            {
                textWord.text = bIsActive ? strWord : "?";
            }
			
            
            textSoundWord.text = strWord;
            

            // Any inserted break left-aligns both texts; a single line keeps the name-derived
            // alignment.
            textWord.alignment = _bIsNewLine ? TextAlignmentOptions.Left : activeTextAlignmentOptions;
            textSoundWord.alignment = _bIsNewLine ? TextAlignmentOptions.Left : activeTextAlignmentOptions;

            Debug.Log($"CoInputWordInSentence bIsActive {bIsActive} textWord.text {textWord.text}");

			if ( connectedSentenceBox != null )
			{ 
				connectedSentenceBox.CheckLineWidth();
			}

            // Compares the stored word rather than the wrapped text, so inserted line breaks never
            // affect correctness.
            bIsCorrectWord = correctWord.Trim().Equals( curWord.strWord.Trim() );

			if ( bIsVerticalBox )
			{
				StartCoroutine( CoBoxSize( bIsCorrectWord ? fMaxWidth : fMaxWidthInDiagram, _onComplte ) );
			}
			else
			{
				if ( diagramLayoutTextBoxGrp != null )
				{
                    diagramLayoutTextBoxGrp.RefleshPosTextboxes();
				}
				else
				{
                    RefleshConnectLines();
				}
                if ( _onComplte != null )
                {
                    _onComplte();
                }  
            }
        }
        
        /// <summary>
        /// 단어 강제 설정
        /// </summary>
        public void ForceCorrectWordData(bool _bIsDiagramShowMode = false)
        {
            // Fills the box with its own answer through the normal input path and marks it correct
            // in the completion callback; show mode passes 35 instead of 37 as the character
            // limit.
            WordBankItem _word = new WordBankItem();
            _word.id = "";
            _word.strWord = correctWord;
            InputWordData( _word,  ()=>{ 
                SetCorrectBox();
            }, _bIsDiagramShowMode ? 35 : 37 );
        }

        /// <summary>
        /// 텍스트상자 문자열 덮어씌우기 기능
        /// </summary>
        /// <param name="overrideWord"></param>
        public void SetOverrideWordData( string overrideWord, bool _bIsDiagramShowMode = false, Action onComplte = null  )
        {
            // Replaces the displayed text without changing curWord or the verdict. Locale boxes
            // keep the value as localeWord, and sentence boxes stop there.
            if( bIsLocaleMode )
            {
                localeWord = overrideWord;
            }
            Debug.Log( "SetOverrideWordData " + overrideWord );
            if ( bIsSentenceGrp ) return;
            // The visible text changes only for correct boxes or plain labels and otherwise stays
            // "?", while the sound overlay always takes the new text.
            textWord.text = bIsCorrectWord ? overrideWord : bIsNotUseTextBox ? overrideWord : "?";
            textSoundWord.text = overrideWord;
            textWord.alignment = activeTextAlignmentOptions;
            if (bIsVerticalBox)
            {
                StartCoroutine(CoBoxSize( bIsCorrectWord ? fMaxWidth : fMaxWidthInDiagram, null ));
            }
            else
            {
                if ( diagramLayoutTextBoxGrp != null )
                {
                    diagramLayoutTextBoxGrp.RefleshPosTextboxes();
                }
                else
                {
                    RefleshConnectLines();
                }
            }
        }

        public void ForceLocaleWordData( string locale, bool _bIsDiagramShowMode = false )
		{
            // Turns locale mode on for good, then fills the box with the answer and its
            // translation and marks it correct.
            bIsLocaleMode = true;
            localeWord = locale;
            Debug.Log("ForceLocaleWordData " + locale);
            WordBankItem _word = new WordBankItem();
            _word.id = "";
            _word.strWord = correctWord;
            _word.strLocaleWord = locale;

            InputLocalWordData( _word,  ()=>{ 
                SetCorrectBox();
            }, _bIsDiagramShowMode ? 35 : 37 );
		}

        public void InputLocalWordData(WordBankItem _word, Action _onComplte, int _maxNumWordCharacter = 37)
        {
            // Same flow as InputWordData, except the box shows the translation and falls back to
            // the base word when the translation is null or empty. Correctness still compares the
            // base word with correctWord.
            Debug.Log("InputLocalWordData " + _word.strWord + " " + _word.strLocaleWord);
            if (bIsLegendBoxGrp) textWord.fontSize = fontsizeOrigin;
            bIsActive = true;
            SetActiveBox(bIsActive);
            
            curWord = new DiagramWordItem(_word.id, _word.strWord, _word.strLocaleWord);
			if ( bIsSentenceGrp )
			{
                // Sentence boxes wrap the translation, so strLocaleWord must not be null on this
                // path.
                Debug.Log( $"_word.strWord.Length {_word.strLocaleWord.Length}" );
                StartCoroutine(CoInputWordInSentence( _word.strLocaleWord, _onComplte, _maxNumWordCharacter ));
                return;
			}

            if ( !bIsActive )
            {
                textWord.text = "?";
            }
            else
            {
                textWord.text = string.IsNullOrEmpty( curWord.strLocaleWord ) ? curWord.strWord : curWord.strLocaleWord;
            }
            textWord.alignment =  activeTextAlignmentOptions;
            bIsCorrectWord = correctWord.Trim().Equals(curWord.strWord.Trim());
            
            if (bIsVerticalBox)
            {
                StartCoroutine(CoBoxSize(bIsCorrectWord ? fMaxWidth : fMaxWidthInDiagram , _onComplte));
            }
            else
            {
                if ( diagramLayoutTextBoxGrp != null )
				{
                    diagramLayoutTextBoxGrp.RefleshPosTextboxes();
				}
				else
				{
                    RefleshConnectLines();
				}
                if ( _onComplte != null )
                {
                    _onComplte();
                }  
            }
            Debug.Log("textWord " + textWord.text);
        }

		/// <summary>
		/// EnKr mode makes SoundBox show the sub-locale box with localeWord; other modes keep it
		/// hidden.
		/// </summary>
		[Header("[ Language Mode ]")]
		public EnumTypes.DiagramLanguageMode languageMode;
		public GameObject objSubLocaleBox;
		public TextMeshProUGUI textSubLocaleWord;

		/// <summary>
		/// Set by FindTextboxGrpsDataRecursive when an -alignment( token has a row word;
		/// SetNotUseTextBox then aligns the parent layout group.
		/// </summary>
		public bool bIsChangeParentAlignmentNotUseTextBox = false;
        /// <summary>
        /// Walks up the parents until it finds a name containing textboxGrps, whose tokens it
        /// reads, or a name containing Diagram, where it stops without reading anything.
        /// </summary>
        private void FindTextboxGrpsDataRecursive( Transform _tfParent )
		{ 
            if ( bIsQuiz ) return;
            if(_tfParent.name.Contains("textboxGrps"))
			{
				var dataName = _tfParent.name;
				// -color-_RRGGBB: the 7 characters after the 7-character token are read and the
				// underscore becomes "#", so -color-_112233 yields "#112233".
				if(dataName.Contains("-color-"))
				{
					int iStartIdx = dataName.IndexOf(("-color-"), 0); 
					string hexColor = dataName.Substring( iStartIdx + 7, 7);
					Debug.Log("_hexColor " + hexColor );
					hexColor = hexColor.Replace("_", "#");
					colorNotUseTextBox = hexColor.hexToColor();
				}
				// -fontsize-18pt: the characters between the 10-character token and the following
				// "pt" are parsed, giving 18; they must form an integer or int.Parse throws.
				if (dataName.Contains("-fontsize-"))
				{
                    /* -fontsize-18pt*/
                    int iStartIdx = dataName.IndexOf(("-fontsize-"), 0);
                    int iEndIdx = dataName.IndexOf("pt", iStartIdx + 1);

                    var _fontSize = dataName.Substring( iStartIdx+(10), iEndIdx-(iStartIdx+(10)));
                    Debug.Log("_fontSize " + _fontSize);
                    fontSizeNotUseTextBox = int.Parse(_fontSize);
				}
				
				// Reset before parsing, so a name without a usable -alignment( token turns the
				// parent alignment change off.
				bIsChangeParentAlignmentNotUseTextBox = false;
				// -alignment(lower-center) gives LowerCenter. Row and column words are matched as
				// in SetData, here with 11 as the token length.
				if(dataName.Contains("-alignment("))
				{
					int iStartIdx = dataName.IndexOf(("-alignment("), 0); 
					int iEndIdx = dataName.IndexOf( ")", iStartIdx + 11 );
					string alignment = dataName.Substring( iStartIdx + 11, iEndIdx - (iStartIdx + 11));
					Debug.Log("_strAlignment " + alignment);
					if ( alignment.Contains("upper"))
					{
                        bIsChangeParentAlignmentNotUseTextBox = true;
                        horizontalNotUseTextBox = alignment.Contains("center") ? TextAnchor.UpperCenter : alignment.Contains("right") ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
                    }
					else if ( alignment.Contains("middle"))
					{
                        bIsChangeParentAlignmentNotUseTextBox = true;
                        horizontalNotUseTextBox = alignment.Contains("center") ? TextAnchor.MiddleCenter : alignment.Contains("right") ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
                    }
					else if ( alignment.Contains("lower"))
					{
                        bIsChangeParentAlignmentNotUseTextBox = true;
                        horizontalNotUseTextBox = alignment.Contains("center") ? TextAnchor.LowerCenter : alignment.Contains("right") ? TextAnchor.LowerRight : TextAnchor.LowerLeft;
                    }
				}
				
				
			}
            else if ( !_tfParent.name.Contains("Diagram") )
            {
                //textboxGrps가 나올 때 까지 재귀
                FindTextboxGrpsDataRecursive( _tfParent.parent );
            }
		}

        
        [Header("[ Box Group ]")]
        private DiagramLayoutTextBoxGrp diagramLayoutTextBoxGrp;
        public bool bIsNotUseTextBox;

        /// <summary>
        /// Registers this box with the nearest DiagramLayoutTextBoxGrp, which then handles position
        /// refreshes instead of this box's lines. GetComponentInChildren searches each ancestor's
        /// whole subtree, so a group in a sibling branch under an ancestor also counts. Each call
        /// adds another entry to textBoxes.
        /// </summary>
        public void FindLayoutGrp_Recursive( Transform _tfParent )
        {
            if ( _tfParent == null ) return;
            Debug.Log("_bIsLayoutHTextboxGrp _tfParent != null");
            // 부모 중 DiagramLayoutTextBoxGrp 컴포넌트를 가진 객체가 있으면
            if ( _tfParent.GetComponentInChildren<DiagramLayoutTextBoxGrp>() != null )
            {
                Debug.Log("DiagramLayoutTextBoxGrp != null");
                // 해당 객체의 정보를 모두 저장
                diagramLayoutTextBoxGrp =  _tfParent.GetComponentInChildren<DiagramLayoutTextBoxGrp>();
                diagramLayoutTextBoxGrp.textBoxes.Add( this );
                return;
            }
            FindLayoutGrp_Recursive( _tfParent.parent ); 
        }

        /// <summary>
        /// Moves the pivot toward the side that has a line, or to the center when both sides do. In
        /// the left case the anchored x shifts by half the width so the box keeps its place after a
        /// centered pivot: width 200 at x 50 becomes pivot 0 at x -50.
        /// </summary>
        public void SetPivotBox()
        {
            if (bIsLineLeft && bIsLineRight) rectTf.pivot = new Vector2(0.5f, 0.5f);
            else if (bIsLineLeft)
            {
                Debug.Log($"SetPivotBox anchoredPosition {rectTf.anchoredPosition}");
                var sizeX = rectTf.sizeDelta.x * 0.5f;
                var posX = rectTf.anchoredPosition;
                posX.x = posX.x - sizeX;
                rectTf.pivot = new Vector2(0f, 0.5f);

                rectTf.anchoredPosition = posX;
                Debug.Log($"SetPivotBox after anchoredPosition {rectTf.anchoredPosition}");
            }
            else if (bIsLineRight) rectTf.pivot = new Vector2(1f, 0.5f);
        }

        /// <summary>
        /// Waits 0.05 s before each connect line re-reads its data, so the size changes made this
        /// frame apply first. Every call schedules its own refresh.
        /// </summary>
        public void RefleshConnectLines()
        {
            DOVirtual.DelayedCall(0.05f, ()=> 
            {
                foreach(var item in connectLines) 
                {
                    item.RefleshData();
                }
            });
        }

        /// <summary>
        /// Fits a vertical box's width to its text under the _curMaxWidth cap. The box is hidden
        /// with CanvasGroup alpha 0 while TextMeshPro measures across frames, then repositioned
        /// before _onComplte runs. The cap never drops below fMinWidth, and nothing is resized
        /// while the box already fits.
        /// </summary>
        private IEnumerator CoBoxSize(float _curMaxWidth, Action _onComplte)
        {
            Debug.Log($"CoBoxSize {textWord.text} _curMaxWidth {_curMaxWidth}");
            rectTf.GetComponent<CanvasGroup>().alpha = 0f;
            yield return new WaitForEndOfFrame();
            if (_curMaxWidth <= fMinWidth) _curMaxWidth = fMinWidth;
            if (rectTf.sizeDelta.x > _curMaxWidth)
            {
                int overflowHorizontal = 5; // 텍스트 박스 안의 좌측 여백
                int overflowVertical = 5;   // 텍스트 박스 안의 우측 여백
                transform.GetComponent<VerticalLayoutGroup>().padding.left = overflowHorizontal;
                transform.GetComponent<VerticalLayoutGroup>().padding.right = overflowVertical;
                transform.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

                // The first line's width plus 5 + 5 padding chooses the case: up to twice the cap
                // it wraps into two lines, and beyond that the height grows with the content. For
                // example, cap 200 and a 300-wide line give 310, the two-line case.
                float widthTotalMinLimit = textWord.textInfo.lineInfo[0].length + overflowHorizontal + overflowVertical;

                //한줄 일 때
                if (widthTotalMinLimit > _curMaxWidth && widthTotalMinLimit <= _curMaxWidth * 2)
                {
                    // 옆에 좌우 텍스트 숨기기
                    if (transform.parent.GetComponent<HorizontalLayoutGroup>() != null)
                    {
                        // The parent row stops controlling child widths so this box's fixed width
                        // holds.
                        transform.parent.GetComponent<HorizontalLayoutGroup>().childControlWidth = false;
                        transform.parent.GetComponent<HorizontalLayoutGroup>().childForceExpandWidth = true;
                    }

                    transform.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.Unconstrained;
                    // 박스 폭 설정
                    rectTf.sizeDelta = new Vector2(_curMaxWidth, fMinHeight);
                    yield return new WaitForFixedUpdate();

                    // 행수 1보다 커질 때까지 대기
                    while (textWord.textInfo.lineCount <= 1) yield return new WaitForFixedUpdate();

                    // 가장 긴 라인 찾기
                    float curWordLength = 0;

                    // Shrinks to the longest wrapped line plus the largest padding that still
                    // fits: padding 15 adds 40, 10 adds 30 and 5 adds 20. With cap 200, a 150-wide
                    // line gives width 190 with padding 15, and a 165-wide line gives 195 with
                    // padding 10.
                    foreach (var _line in textWord.textInfo.lineInfo)
                    {
                        if (_line.length > curWordLength) curWordLength = _line.length;
                    }

                    overflowHorizontal = 15;
                    overflowVertical = 15;
                    float curWidthTotal = curWordLength + overflowHorizontal + overflowVertical + 10;

                    // 좌우 여유 거리 15
                    if (curWidthTotal < _curMaxWidth)
                    {
                        transform.GetComponent<VerticalLayoutGroup>().padding.left = overflowHorizontal;
                        transform.GetComponent<VerticalLayoutGroup>().padding.right = overflowVertical;
                        rectTf.sizeDelta = new Vector2(curWidthTotal, fMinHeight);
                        yield return new WaitForFixedUpdate();
                    }
                    else
                    {
                        overflowHorizontal = 10;
                        overflowVertical = 10;
                        curWidthTotal = curWordLength + overflowHorizontal + overflowVertical + 10;

                        if (curWidthTotal < _curMaxWidth)
                        {
                            transform.GetComponent<VerticalLayoutGroup>().padding.left = overflowHorizontal;
                            transform.GetComponent<VerticalLayoutGroup>().padding.right = overflowVertical;
                            rectTf.sizeDelta = new Vector2(curWidthTotal, fMinHeight);
                            yield return new WaitForFixedUpdate();
                        }
                        else
                        {
                            overflowHorizontal = 5;
                            overflowVertical = 5;

                            curWidthTotal = curWordLength + overflowHorizontal + overflowVertical + 10;
                            if (curWidthTotal < _curMaxWidth)
                            {
                                transform.GetComponent<VerticalLayoutGroup>().padding.left = overflowHorizontal;
                                transform.GetComponent<VerticalLayoutGroup>().padding.right = overflowVertical;
                                rectTf.sizeDelta = new Vector2(curWidthTotal, fMinHeight);
                                yield return new WaitForFixedUpdate();
                            }
                        }

                    }

                    // 라인 수가 두줄 이상 일때 -> 텍스트 상자 크기 최소치보다 큰 경우
                    if (textWord.textInfo.lineCount >= 2)
                    {
                        // With two or more lines the height follows the content and the width
                        // returns to the cap.
                        transform.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                        rectTf.sizeDelta = new Vector2(_curMaxWidth, fMinHeight);
                    }
                }
                else if (widthTotalMinLimit > (_curMaxWidth * 2))
                {
                    // 높이를 콘텐츠에 맞춤 
                    transform.GetComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                    // Text wider than twice the cap keeps the cap width and lets the height grow.
                    rectTf.sizeDelta = new Vector2(_curMaxWidth, fMinHeight);
                }
            }
            // One more frame lets the final size apply before positions and lines are refreshed.
            yield return new WaitForEndOfFrame();

			if ( diagramLayoutTextBoxGrp != null )
			{
                diagramLayoutTextBoxGrp.RefleshPosTextboxes();
			}
			else
			{
                RefleshConnectLines();
			}
           
            // The box becomes visible only after the refresh has been requested, and then the
            // caller's callback runs.
            rectTf.GetComponent<CanvasGroup>().alpha = 1f;
            if ( _onComplte != null ) _onComplte();  
        }

		/// <summary>
		/// Turns the box into a static label that shows correctWord. The frame image is hidden, the
		/// background tinted, the button and LayoutElement disabled, and the group's color and size
		/// tokens applied. Sentence boxes lose all padding and switch to the regular font at 30;
		/// other boxes get a 50-unit height floor and side padding chosen by layout.
		/// </summary>
		public void SetNotUseTextBox()
		{ 
			Debug.Log( "SetNotUseTextBox" );
			bIsNotUseTextBox = true;

			imgBox.enabled = false;
			GetComponent<Image>().color = colorNotUseTextBoxBg;
            GetComponent<Button>().interactable = false;
            GetComponent<LayoutElement>().enabled = false;
			
			if ( bIsSentenceGrp )
			{
                if (bIsVerticalBox)
                {
                    transform.GetComponent<VerticalLayoutGroup>().padding.left = 0;
                    transform.GetComponent<VerticalLayoutGroup>().padding.right = 0;
                    transform.GetComponent<VerticalLayoutGroup>().padding.top = 0;
                    transform.GetComponent<VerticalLayoutGroup>().padding.bottom = 0;
                }
                else
                {
                    transform.GetComponent<HorizontalLayoutGroup>().padding.left = 0;
                    transform.GetComponent<HorizontalLayoutGroup>().padding.right = 0;
                    transform.GetComponent<HorizontalLayoutGroup>().padding.top = 0;
                    transform.GetComponent<HorizontalLayoutGroup>().padding.bottom = 0;
                }

				
				textWord.font = fontRegular;
				textWord.fontSize = 30;
			}
			else
			{
				rectTf.GetComponent<LayoutElement>().minHeight = 50;
                fMinHeight = 50;
                // Vertical labels take the fixed width cap; CoMakeVerticalTextBox then freezes the
                // wrapped lines and returns the box to content-fitted width.
                if (bIsVerticalBox)
                {
                    if (transform.parent.GetComponent<HorizontalLayoutGroup>() != null)
                    {
                        transform.parent.GetComponent<HorizontalLayoutGroup>().childControlWidth = false;
                        transform.parent.GetComponent<HorizontalLayoutGroup>().childForceExpandWidth = true;
                    }

                    if (fMaxWidth <= fMinWidth) fMaxWidth = fMinWidth;
                    rectTf.sizeDelta = new Vector2(fMaxWidth, fMinHeight);
                    transform.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.Unconstrained;

                    transform.GetComponent<VerticalLayoutGroup>().padding.left = 10;
                    transform.GetComponent<VerticalLayoutGroup>().padding.right = 10;

                    StartCoroutine(CoMakeVerticalTextBox());
                }
                else
                {
                    // When the parent is a horizontal row, the label drops its side padding and
                    // the row takes the token alignment; otherwise the name decides the side
                    // padding.
                    rectTf.sizeDelta = new Vector2(fMaxWidth, fMinHeight);
                    if (transform.parent.GetComponent<HorizontalLayoutGroup>() != null)
                    {
                        transform.GetComponent<HorizontalLayoutGroup>().padding.left = 0;
                        transform.GetComponent<HorizontalLayoutGroup>().padding.right = 0;

						// 문제지풀이형 및 Legend 일반형 
						if ( bIsChangeParentAlignmentNotUseTextBox )
						{ 
							transform.parent.GetComponent<HorizontalLayoutGroup>().childAlignment = horizontalNotUseTextBox;
							// Upper rows drop top padding, middle rows get 4 units above and
							// below, and lower rows drop bottom padding.
							if ( horizontalNotUseTextBox == TextAnchor.UpperCenter 
							  || horizontalNotUseTextBox == TextAnchor.UpperLeft
							  || horizontalNotUseTextBox == TextAnchor.UpperRight )
							{
								transform.GetComponent<HorizontalLayoutGroup>().padding.top = 0;
							}
							else if ( horizontalNotUseTextBox == TextAnchor.MiddleCenter 
							       || horizontalNotUseTextBox == TextAnchor.MiddleLeft
								   || horizontalNotUseTextBox == TextAnchor.MiddleRight )
							{
								transform.GetComponent<HorizontalLayoutGroup>().padding.top = 4;
								transform.GetComponent<HorizontalLayoutGroup>().padding.bottom = 4;
							}
							else if ( horizontalNotUseTextBox == TextAnchor.LowerCenter 
							       || horizontalNotUseTextBox == TextAnchor.LowerLeft
								   || horizontalNotUseTextBox == TextAnchor.LowerRight )
							{
								transform.GetComponent<HorizontalLayoutGroup>().padding.bottom = 0;
							}
						}
                    }
                    else
                    {
						//Legend type 문제지 풀이 양쪽으로 화살표 select 하기 위해서 필요 
						if ( ( name.Contains ( "-left" )  || name.Contains ( "-right" )    ) && colorNotUseTextBoxBg.a == 0 )
						{
							// Side padding is removed only for transparent labels whose name has
							// -left or -right; other labels keep 10 units on each side.
							transform.GetComponent<HorizontalLayoutGroup>().padding.left = 0;
							transform.GetComponent<HorizontalLayoutGroup>().padding.right = 0;
						}
						else
						{
							transform.GetComponent<HorizontalLayoutGroup>().padding.left = 10;
							transform.GetComponent<HorizontalLayoutGroup>().padding.right = 10;
						}
                    }
                }

                if(bIsLegendBoxGrp) textWord.fontSize = 26;
                textWord.alignment = activeTextAlignmentOptions;
            }
            textWord.color = colorNotUseTextBox;
            // The current size goes into fontsizeOrigin so a later word input on a legend box can
            // restore it.
            if (fontSizeNotUseTextBox != -1)
            {
                fontsizeOrigin = (int)textWord.fontSize;
                textWord.fontSize = fontSizeNotUseTextBox;
            }
			textWord.text = correctWord;
			Debug.Log( "textWord " + textWord.text );
            // Only the connect lines are refreshed here, even when a layout group is registered.
            RefleshConnectLines();
        }

        /// <summary>
        /// Once TextMeshPro has wrapped the label at the fixed width, rebuilds the text from the
        /// characters of each wrapped line joined by a line break, then lets the width fit the
        /// content; the explicit breaks keep the same lines when the box narrows.
        /// </summary>
        IEnumerator CoMakeVerticalTextBox()
        {
            yield return new WaitForEndOfFrame();
            Debug.Log($"lineCount {textWord.textInfo.lineCount} ");
            var strLineText = "";
            for (int i = 0; i < textWord.textInfo.lineCount; i++)
            {
                if (i != 0) strLineText += "\n";
                TMP_LineInfo lineInfo = textWord.textInfo.lineInfo[i];
                strLineText += textWord.text.Substring(lineInfo.firstCharacterIndex, lineInfo.lastCharacterIndex - lineInfo.firstCharacterIndex + 1);
            }
            textWord.text = strLineText;
            transform.GetComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        }
	}
}
