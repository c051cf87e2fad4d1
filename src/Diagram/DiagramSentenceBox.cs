using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System.Linq;

namespace Diagram
{
	/// <summary>
	/// Builds one numbered sentence row. Plain words become text objects and each ^...^ span
	/// becomes a fill-in text box. These are spread over the preset line objects in lines, or, in
	/// show mode, the whole sentence is shown as one highlighted answer text.
	/// </summary>
	public class DiagramSentenceBox : MonoBehaviour
	{
		[Header("[ Common ]")]
		public DiagramSentenceServerData sentenceServerData; // 서버 stringfy 전달값
		public TextMeshProUGUI textID; // 좌측 번호
		public Transform tfContents; // 중앙 컨테이너 Tranform
		private Transform thisTf;
		public List<RectTransform> lines = new List<RectTransform>(); // line Rect Tranform 리스트
		private int offsetLeftWidth = 40; // 좌우 여백 size
		private float originLineHeight = 43f; // 기존 line Height size
		[SerializeField]private float width;
		private float wordSpaceWidth = 10f;
		public System.Action onLoadingCompleteCallback;
		public System.Action onRefleshTextBox;
		public System.Action<DiagramTextBox> onAddTextBoxCallback;
		public bool bIsDiagramShowMode;

		// 정답그룹 연출
		[Header("[ Answer Mode]")]
		public GameObject goAnswerBg; // 정답 배경 오브젝트
		public GameObject goAnswerSentence; // 정답 연출 오브젝트
		public TextMeshProUGUI textAnswerNo; // top 좌측 번호
		public TextMeshProUGUI textAnswerSentence; // 정답 텍스트

		// 사운드 그룹 연출
		[Header("[ Sound Play ]")]
		public GameObject goSoundPlayIcon; // 사운드 아이콘 오브젝트
		public GameObject goSoundPlayMask; // 사운드 마스크 오브젝트
		public TextMeshProUGUI textSoundAnswerNo; // top 좌측 번호
		public TextMeshProUGUI textSoundAnswerSentence; // 정답 텍스트
		public bool bIsSoundPlay; // 재생중여부
		[HideInInspector]public Button btnSentenceBox; // 문장 버튼
		private Image imgMaskSound;

		// 언어(현지어/한국어) 사운드박스 그룹
		[Header("[ Language Mode ]")]
		public EnumTypes.DiagramLanguageMode languageMode; // 언어 모드 동영상오픈, 한국어 사운드, 현지어+한국어 사운드
		public GameObject goLocaleSentenceBox; // 하단 사운드 문장 컨테이너 정답버튼 오브젝트
		public TextMeshProUGUI textLocaleSentence; // 하단 사운드 문장 텍스트 영역
		private string strLocaleSentence = "";

		/// <summary>
		/// Reads the sizes from the layout components already on the prefab, so changing the
		/// padding or spacing in the editor changes the wrap width and the spacing used when words
		/// are measured.
		/// </summary>
		private void Awake () {
			thisTf = this.transform;
			offsetLeftWidth = thisTf.GetComponent<VerticalLayoutGroup>().padding.left;
			if (lines != null)
			{
				// Only the first line is read. Every line is assumed to share its min height and
				// spacing, and CoCheckLineWidth adds that spacing once per word it moves.
				originLineHeight = lines[0].GetComponent<LayoutElement>().minHeight;
				wordSpaceWidth = lines[0].GetComponent<HorizontalLayoutGroup>().spacing;
			}
			// Usable width for words is the row width minus the left padding. For example, a row
			// 800 wide with 40 padding gives 760.
			width = thisTf.GetComponent<RectTransform>().sizeDelta.x - offsetLeftWidth;
			
			imgMaskSound = goSoundPlayMask.transform.GetChild(0).GetComponent<Image>();
			btnSentenceBox = goAnswerBg.GetComponent<Button>();
		}

		// 문장 데이터 셋(dataModel) DiagramSentenceServerData type
		public void SetData (DiagramSentenceServerData objectData, List<Lorleria.Http.DiagramQuestionDao> _questionList) {
			Debug.Log("SetData DiagramSentenceServerData");
			goAnswerBg.SetActive(false);
			goAnswerSentence.SetActive(false);
			goSoundPlayIcon.SetActive(false);
			goSoundPlayMask.SetActive(false);
			// Recomputed here because the row may have been resized by its parent after Awake.
			width = thisTf.GetComponent<RectTransform>().sizeDelta.x - offsetLeftWidth;
			Debug.Log($"SetData width {width}");
			tfContents.GetComponent<RectTransform>().sizeDelta = new Vector2 (width, originLineHeight);
			sentenceServerData = new DiagramSentenceServerData(objectData.strSentenceId, objectData.strSentence);
			strLocaleSentence = GetLocaleSentence();

			// 서버에서 내려준 Text ID 값 숫자만 TextId (좌측 번호)영역에 추가
			int id = int.Parse(sentenceServerData.strSentenceId);
			// Going through int drops leading zeros, so "07" shows as "7.". An id that is not
			// numeric throws before the sentence is built.
			textID.text = $"{id}.";
			StartCoroutine(CoMakeSentence(_questionList));
		}

		// 문장 데이터 셋(dataModel) DiagramSentenceDao type
		public void SetData (Lorleria.Http.DiagramSentenceDao objectData, List<Lorleria.Http.DiagramQuestionDao> _questionList) {
			goAnswerBg.SetActive(false);
			goAnswerSentence.SetActive(false);
			goSoundPlayIcon.SetActive(false);
			goSoundPlayMask.SetActive(false);

			width = thisTf.GetComponent<RectTransform>().sizeDelta.x - offsetLeftWidth;
			tfContents.GetComponent<RectTransform>().sizeDelta = new Vector2 (width, originLineHeight);
			sentenceServerData = new DiagramSentenceServerData(objectData.num, objectData.sentence);
			// Optional fields are overwritten only when the server sent a value.
			if (!string.IsNullOrEmpty(objectData.sentenceAudioPath)) sentenceServerData.sentenceAudioPath = objectData.sentenceAudioPath;
			if (!string.IsNullOrEmpty(objectData.sentenceLocale)) sentenceServerData.sentenceLocale = objectData.sentenceLocale;
			if (!string.IsNullOrEmpty(objectData.countryCd)) sentenceServerData.countryCd = objectData.countryCd;
			strLocaleSentence = GetLocaleSentence();

			// 서버에서 내려준 Text ID 값 숫자만 TextId (좌측 번호)영역에 추가
			int id = int.Parse(sentenceServerData.strSentenceId);
			textID.text = $"{id}.";
			StartCoroutine(CoMakeSentence(_questionList));
		}

		// 문장 데이터 셋(dataModel) DiagramObjectData type
		public void SetData (DiagramObjectData objectData) {
			Debug.Log("SetData DiagramObjectData");
			goAnswerBg.SetActive(false);
			goAnswerSentence.SetActive(false);
			goSoundPlayIcon.SetActive(false);
			goSoundPlayMask.SetActive(false);
			width = thisTf.GetComponent<RectTransform>().sizeDelta.x - offsetLeftWidth;
			tfContents.GetComponent<RectTransform>().sizeDelta = new Vector2 (width, originLineHeight);
			sentenceServerData = new DiagramSentenceServerData(objectData.strSentenceId, objectData.strSentence);
			strLocaleSentence = GetLocaleSentence();

			// 서버에서 내려준 Text ID 값 숫자만 TextId (좌측 번호)영역에 추가
			int id = int.Parse(sentenceServerData.strSentenceId);
			textID.text = $"{id}.";
			// No question list is passed, so no text box gets a TXT id from here.
			StartCoroutine(CoMakeSentence());
		}
#region Sentence Creater by Drawing one by
		// 문장 만들기
		private IEnumerator CoMakeSentence (List<Lorleria.Http.DiagramQuestionDao> _questionList = null) {

			// 정답확인모드일 경우
			if (bIsDiagramShowMode) {
				// Show mode skips building words. The completion callback is then raised from
				// LoadingAnswerBox instead.
				LoadingAnswerBox();
				yield break;
			}

			string strSentence = sentenceServerData.strSentence;

			// Every line-break form is padded with spaces so that splitting on " " later yields
			// "<br>" as its own token.
			strSentence = strSentence.Replace("<br>", " <br> ");
			strSentence = strSentence.Replace("\\n", " <br> ");
			strSentence = strSentence.Replace("/n", " <br> ");
			Debug.Log("CoMakeSentence " + strSentence);

			List<string> _wordList = new List<string>();
			// Tokenises the sentence. Words outside markers are split on spaces and empty tokens
			// from repeated spaces are dropped. Each marked span is kept whole, spaces included.
			// For example, "I ^am a^ boy" gives "I", "^am a", "boy". Markers must come in pairs.
			while (true) {
				int firstIndex = strSentence.IndexOf("^",0);
				int lastIndex = strSentence.IndexOf("^",firstIndex + 1);
				
				// '^' 특수문자가 없는 경우
				if (firstIndex == -1)
				{
					string[] words = strSentence.Split(" ");
					foreach (var word in words)
					{	if (word.Trim() != "")
						_wordList.Add(word);
					}
					break;
				}

				// '^' 특수문자가 있는 경우
				// - '^'앞 텍스트 문자열 처리
				if (firstIndex != 0) {
					string[] tempWords = strSentence.Substring(0, firstIndex).Split(" ");
					foreach (var word in tempWords)
					{	if (word.Trim() != "") {
							_wordList.Add(word);
						}
					}
				}
				// - '^'안의 텍스트를 TEXT_BOX prefab으로 GO 오브젝트 인스턴스
				string tempText = strSentence.Substring(firstIndex + 1, lastIndex - firstIndex - 1);
				// The leading "^" is how the layout loop below tells a text-box token from a plain
				// word.
				_wordList.Add("^" + tempText);

				string tempSubText2 = strSentence.Substring(lastIndex + 1, strSentence.Length - lastIndex - 1);
				// Only the tail after the closing marker is reparsed, so text already added is
				// never scanned again.
				if (tempSubText2.Contains("^")) {
					strSentence = tempSubText2;
				}
				else
				{
					string[] tempWords2 = tempSubText2.Split(" ");
					foreach (var word in tempWords2)
					{	if (word.Trim() != "") {
							_wordList.Add(word);
						}
					}
					break;
				}
			}
			Debug.Log($"CoMakeSentence _wordList {_wordList.Count}");

			int _idxLine = 0;
			int _idxWord = 1;
			foreach (var word in _wordList)
			{	
				if(word.Equals("<br>")) {
					// Marks the line as ended by a break, so CoCheckLineWidth never pulls words
					// from the next line into it.
					lines[_idxLine].GetComponent<DiagramSentenceBoxLine>().bIsNewLineTag = true;
					_idxLine++;
					// Each break uses up one more preset line. lines must hold enough of them for
					// every break and overflow.
					lines[_idxLine].gameObject.SetActive(true);
					continue;
				}

				// ---------------------------------------------
				// '^'가 포함되어 있는 경우는 textMeshProBox 인스턴스
				// ---------------------------------------------
				if (word.Contains("^")) {

					string tempText = word.Replace("^", "");
					GameObject tempTextObj = Instantiate(Resources.Load("Prefabs/prefab-small-textbox") as GameObject, lines[_idxLine], true);
					// Instantiate keeps the prefab's world transform, so local position and scale
					// are reset for it to sit correctly inside the line's layout.
					tempTextObj.transform.localPosition = Vector3.zero;
					tempTextObj.transform.localScale = Vector3.one;
					DiagramTextBox textBox = tempTextObj.GetComponent<DiagramTextBox>();
					
					textBox.bIsSentenceGrp = true;
					textBox.SetData(tempText);
					textBox.SetActiveBox(false);

					// 정답 확인모드
					if (bIsDiagramShowMode) {
						textBox.bIsCorrectWord = true;
						textBox.textWord.text = textBox.correctWord;
						textBox.textSoundWord.text = textBox.correctWord;
					}
					// 열람모드
					else {
						textBox.textWord.text = "?";
					}
					textBox.connectedSentenceBox = this;

					// ^^구간내 문장에서 TXT id 매칭 시키기
					if (_questionList != null) {
						foreach (var item in _questionList)
						{
							// Each question is claimed by at most one box. When the same word
							// appears twice, the boxes take the matching questions in list order.
							if (!item.bIsConnectedBox && item.word.Equals(textBox.correctWord) && item.textId.Contains("TXT")) {
								textBox.id = item.textId;
								item.bIsConnectedBox = true;
								break;
							}
						}
					}

					// 라인별 단어 width Check를 한다.
					if (onAddTextBoxCallback != null) {
						Debug.Log($"CoMakeSentence onAddTextBoxCallback {textBox.correctWord} id {textBox.id}");
						// Raised before the frame wait, while the box is still on the line it was
						// created on.
						onAddTextBoxCallback(textBox);
					}

					_idxWord++;

					// 한 프레임 대기
					yield return new WaitForEndOfFrame();

					// 컨텐츠 width보다 라인 width가 클경우 다음 라인으로 넘겨준다.
					if (width <= lines[_idxLine].sizeDelta.x) {
						// The line size is read only after a frame, once the HorizontalLayoutGroup
						// has resized it. If the new word made the line reach the width, only that
						// word moves to the next line.
						_idxLine++;
						lines[_idxLine].gameObject.SetActive(true);
						tempTextObj.transform.SetParent(lines[_idxLine]);
					}

					// tfWords mirrors the child order of each line. CoCheckLineWidth relies on
					// this to find the first and last words.
					lines[_idxLine].GetComponent<DiagramSentenceBoxLine>().tfWords.Add(tempTextObj.transform);
				}
				// ---------------------------------------------
				// '^'가 포함되지 않은 경우는 TextMeshPro 인스턴스
				// ---------------------------------------------
				else {
					GameObject tempTextObj = Instantiate(Resources.Load("Prefabs/prefab-sentenceText") as GameObject, lines[_idxLine], true);
					tempTextObj.transform.localPosition = Vector3.zero;
					tempTextObj.transform.localScale = Vector3.one;
					tempTextObj.GetComponent<TextMeshProUGUI>().text = word;

					// 한 프레임 대기
					yield return new WaitForEndOfFrame();

					// 컨텐츠 width보다 라인 width가 클경우 다음 라인으로 넘겨준다.
					if (width <= lines[_idxLine].sizeDelta.x) {
						_idxLine++;
						lines[_idxLine].gameObject.SetActive(true);
						tempTextObj.transform.SetParent(lines[_idxLine]);
					}
					lines[_idxLine].GetComponent<DiagramSentenceBoxLine>().tfWords.Add(tempTextObj.transform);
				}
			}

			// 한 프레임 대기
			yield return new WaitForEndOfFrame();

			// 다 그리면 로딩 완료 메서드 호출
			if (onLoadingCompleteCallback != null) onLoadingCompleteCallback();
		}
#endregion

#region Check Line Width
		// 라인 width를 검사한다.
		public void CheckLineWidth () {
			StartCoroutine(CoCheckLineWidth());
		}

		private IEnumerator CoCheckLineWidth() {
			// Forces the container to keep the full width, so line sizes measured after the next
			// frame are compared against a stable width.
			lines[0].parent.GetComponent<LayoutElement>().enabled = true;
			lines[0].parent.GetComponent<LayoutElement>().minWidth = width;

			yield return new WaitForEndOfFrame();

			int _idxLine = 0;
			while (true) {
				// Stops once the current line has no following line to exchange words with.
				if (_idxLine + 1 >= lines.Count) yield break;

				RectTransform curLine = lines[_idxLine];
				DiagramSentenceBoxLine _ctrCurLine = curLine.GetComponent<DiagramSentenceBoxLine>();
				RectTransform _nextLine = lines[_idxLine + 1];
				DiagramSentenceBoxLine _ctrNextLine = _nextLine.GetComponent<DiagramSentenceBoxLine>();

				// 현재라인이 가지고 있는 단어그룹 width
				float _curLineWidth = curLine.sizeDelta.x;
				// The overflow branch does not advance _idxLine. The same line is measured again
				// on the next pass, after the layout has updated.
				if (_curLineWidth > width) {
					float _curWidth = _curLineWidth;
					float _removeLineWidth = 0;

					while (true) {
						if (_ctrCurLine.tfWords.Count > 0) {
							// 현재 라인의 가장 오른쪽 단어 객체
							Transform _tfLastWord = _ctrCurLine.tfWords[_ctrCurLine.tfWords.Count - 1];
							// Removed width is estimated as spacing plus word width. For example,
							// with a line of 500, a width of 450, and a last word of 60 with a
							// spacing of 10, one word brings it to 430 and the loop stops.
							_removeLineWidth += wordSpaceWidth + _tfLastWord.GetComponent<RectTransform>().sizeDelta.x;

							// 현재 라인의 가장 오른쪽 단어 객체를 다음라인 첫번째 객체로 SetParent 해준다.
							_tfLastWord.SetParent(_nextLine.transform);

							// 한 프레임 쉬어준다.
							yield return new WaitForEndOfFrame();

							// 다음라인의 첫번째 sibling으로 넣어준다.
							_tfLastWord.SetAsFirstSibling();

							// The lists are updated after the reparent so they stay in the same
							// order as the hierarchy.
							_ctrCurLine.tfWords.RemoveAt(_ctrCurLine.tfWords.Count - 1);
							_ctrNextLine.tfWords.Insert(0, _tfLastWord);

							if (_curWidth - _removeLineWidth > width) continue;
							else break;
						}
						else break;
					}

					// 변경된 라인 state 를 갱신해준다.
					_nextLine.gameObject.SetActive(true);

					// 한 프레임 쉬어준다.
					yield return new WaitForEndOfFrame();
				}
				else {
					// The current line has room, so words are pulled from the front of the next
					// line while the running total still fits.
					float _plusLineWidth = 0;
					
					while (true) {
						// 다음 라인에 단어가 없을 시
						if (_ctrNextLine.tfWords.Count == 0) {
							++_idxLine;

							// 다음 라인이 비어있거나 라인이 더이상 없을 시
							if (lines[_idxLine].gameObject.activeSelf == false || _idxLine >= lines.Count) {
								foreach (var item in lines)
								{
									// Final pass: any line left without words is hidden, whatever
									// its earlier state.
									item.gameObject.SetActive(item.GetComponent<DiagramSentenceBoxLine>().tfWords.Count == 0 ? false : true);
								}

								yield break;
							}

							// 한 프레임 쉬어준다.
							yield return new WaitForEndOfFrame();

							// TextBox들의 ID를 붙여준다.
							if (onRefleshTextBox != null) onRefleshTextBox();
							break;
						}

						// 현재라인 남은 width 용량 체크
						Transform _tfWord = _ctrNextLine.tfWords[0];
						// _plusLineWidth accumulates across pulled words, so the check below is
						// against the whole added width.
						_plusLineWidth += wordSpaceWidth + _tfWord.GetComponent<RectTransform>().sizeDelta.x;

						// 현재라인 width와 width보다 단어 width가 클 경우
						if (_curLineWidth + _plusLineWidth > width) {
							++_idxLine;

							// 다음 라인이 비어있거나 라인이 더이상 없을 시
							if (lines[_idxLine].gameObject.activeSelf == false || _idxLine >= lines.Count) {
								foreach (var item in lines)
								{
									item.gameObject.SetActive(item.GetComponent<DiagramSentenceBoxLine>().tfWords.Count == 0 ? false : true);
								}

								yield break;
							}

							// 한 프레임 쉬어준다.
							yield return new WaitForEndOfFrame();

							// TextBox들의 ID를 붙여준다.
							if (onRefleshTextBox != null) onRefleshTextBox();
							break;
						}

						// 다음 라인에서 첫번째 단어 가져오는 거임
						// 개행체크가 아닐경우
						if (_ctrCurLine.bIsNewLineTag == false) {
							// Lines ended by a break keep their words. Nothing is taken from the
							// next line, and the growing total eventually moves the check on to
							// the next line.
							_ctrNextLine.tfWords.RemoveAt(0);
							_ctrCurLine.tfWords.Insert(_ctrCurLine.tfWords.Count, _tfWord);
							_tfWord.SetParent(curLine);
							_tfWord.SetAsLastSibling();
						}
					}
				}
			}
		}
#endregion

		// 정답 연출용
		public void LoadingAnswerBox () {
			// The word layout is hidden. The answer is shown as a single rich-text string with
			// marked spans in bold blue.
			tfContents.gameObject.SetActive(false);

			// 정답텍스트 처리
			string strSentence = sentenceServerData.strSentence;
			string finalStr = "";
			string color1 = "<b><color=#0A95FF>";
			string color2 = "</color></b>";
			Debug.Log("Check Sentence " + strSentence + "  ");

			while (true) {
				int firstIndex = strSentence.IndexOf("^",0);
				int lastIndex = strSentence.IndexOf("^",firstIndex + 1);
				
				// '^' 특수문자가 없는 경우
				if (firstIndex == -1) {
					finalStr = strSentence;
					break;
				}

				// '^' 특수문자가 있는 경우
				// - '^'앞 텍스트 문자열 처리
				if (firstIndex != -1) {
					// '^'  바로 앞의 텍스트
					string tempSubText = strSentence.Substring(0, firstIndex);
					finalStr += tempSubText;

					// bold + color 추가
					finalStr += color1;

					// '^'사이의 텍스트
					string tempText = strSentence.Substring(firstIndex + 1, lastIndex - firstIndex - 1);
					finalStr += tempText;

					// bold + color 닫기
					finalStr += color2;
				}

				// - '^'의 다음 텍스트를 잘라온 다음 '^' 특수 문자 유무 체크
				//   '^' 특수문자가 있으면 while문 처음부터 재 실행
				//   '^' 특수문자가 없으면 finalStr에 포함시키고 while문 끝냄.
				string tempSubText2 = strSentence.Substring(lastIndex + 1, strSentence.Length - lastIndex - 1);
				if (tempSubText2.Contains("^")) {
					strSentence = tempSubText2;
				}
				else
				{
					finalStr += tempSubText2;
					break;
				}
			}

			goAnswerBg.SetActive(true);
			goAnswerSentence.SetActive(true);
			textAnswerNo.text = textID.text;
			textAnswerSentence.text = finalStr;

			// sound mode
			goSoundPlayIcon.SetActive(false);
			goSoundPlayMask.SetActive(false);
			textSoundAnswerNo.text = textID.text;
			string color3 = "<b><color=#FFD600>";
			// The sound copy reuses the same string and swaps only the opening color tag, so both
			// texts keep the same line breaks.
			textSoundAnswerSentence.text = finalStr.Replace(color1, color3);
			
			// TextMeshPro fills textInfo.lineCount only after it has laid out the text, so the
			// alignment is decided after a short delay. The completion callback waits for it.
			DOVirtual.DelayedCall(0.1f, () => {
				// 정답 문장 텍스트 줄 수 체크후 2줄이상일 경우는 목차번호 TopRight로 정렬
				if(textAnswerSentence.textInfo.lineCount >1){
					textAnswerNo.alignment = TextAlignmentOptions.TopRight;
					textSoundAnswerNo.alignment = TextAlignmentOptions.TopRight;
				}
				else {
					textAnswerNo.alignment = TextAlignmentOptions.MidlineRight;
					textSoundAnswerNo.alignment = TextAlignmentOptions.MidlineRight;
				}

				if (onLoadingCompleteCallback != null) onLoadingCompleteCallback();
			});
		}


		public void SoundBox (float _time = 0.3f) {
			// Stays true until the whole tween chain finishes or StopSoundBox is called.
			bIsSoundPlay = true;

			Debug.Log($"SoundBox  {_time}");
			goSoundPlayIcon.SetActive(true);
			goSoundPlayMask.SetActive(true);
			textSoundAnswerNo.color = Color.white;
			textSoundAnswerSentence.color = Color.white;

			// A zero-length fade restores full alpha first, because the previous run ends by
			// fading the mask to 0.
			imgMaskSound.DOFade(1f, 0f)
			.OnComplete(() => {
				imgMaskSound.gameObject.SetActive(true);
				imgMaskSound.fillAmount = 0f;
				imgMaskSound.DOFillAmount(1f, _time)
				.SetEase(Ease.Linear)
				.OnComplete(() => {
					// The filled mask is held for 0.2s, then fades over 0.2s. After that,
					// everything shown here is hidden and the fill is reset for the next run.
					imgMaskSound.DOFade(0f, 0.2f)
					.SetDelay(0.2f)
					.OnComplete(() => {
						imgMaskSound.fillAmount = 0f;
						imgMaskSound.gameObject.SetActive(false);
						if (goSoundPlayIcon != null) goSoundPlayIcon.SetActive(false);
						if (goSoundPlayMask != null) goSoundPlayMask.SetActive(false);
						bIsSoundPlay = false;

						// 닫아주기
						if (goLocaleSentenceBox != null) goLocaleSentenceBox.SetActive(false);
					});
				});
			});

			// 로케일 텍스트 보여주기
			if (goLocaleSentenceBox == null) return;
			// The locale sentence is shown only in the Kr and EnKr modes. It is shown at once and
			// is hidden when the tween chain ends.
			if (languageMode == EnumTypes.DiagramLanguageMode.Kr || languageMode == EnumTypes.DiagramLanguageMode.EnKr) {
				goLocaleSentenceBox.SetActive(true);
				textLocaleSentence.text = strLocaleSentence;
			}
			else {
				goLocaleSentenceBox.SetActive(false);
			}
		}

		public void StopSoundBox () {
			if (goSoundPlayIcon != null) goSoundPlayIcon.SetActive(false);
			if (goSoundPlayMask != null) goSoundPlayMask.SetActive(false);
			// Killing the tweens also drops their OnComplete callbacks, so the cleanup they would
			// have done is repeated here.
			imgMaskSound.DOKill();
			imgMaskSound.fillAmount = 0f;
			imgMaskSound.gameObject.SetActive(false);
			bIsSoundPlay = false;

			// 닫아주기
			if (goLocaleSentenceBox != null) goLocaleSentenceBox.SetActive(false);
		}

		// 로캘 언어 타입이 있을때 문장전체를 파싱하여 리턴해준다. ( ^ * ^ 구문체크)
		private string GetLocaleSentence() {
			// A row without a locale box never shows locale text, so the locale sentence is not
			// parsed. It uses the same ^...^ highlighting as the answer text.
			if (goLocaleSentenceBox == null) return "";
			string strSentence = sentenceServerData.sentenceLocale;
			string finalStr = "";
			string color1 = "<b><color=#0A95FF>";
			string color2 = "</color></b>";

			while (true) {
				int firstIndex = strSentence.IndexOf("^",0);
				int lastIndex = strSentence.IndexOf("^",firstIndex + 1);
				
				// '^' 특수문자가 없는 경우
				if (firstIndex == -1) {
					finalStr = strSentence;
					break;
				}

				// '^' 특수문자가 있는 경우
				// - '^'앞 텍스트 문자열 처리
				if (firstIndex != -1) {
					// '^'  바로 앞의 텍스트
					string tempSubText = strSentence.Substring(0, firstIndex);
					finalStr += tempSubText;

					// bold + color 추가
					finalStr += color1;

					// '^'사이의 텍스트
					string tempText = strSentence.Substring(firstIndex + 1, lastIndex - firstIndex - 1);
					finalStr += tempText;

					// bold + color 닫기
					finalStr += color2;
				}

				// - '^'의 다음 텍스트를 잘라온 다음 '^' 특수 문자 유무 체크
				//   '^' 특수문자가 있으면 while문 처음부터 재 실행
				//   '^' 특수문자가 없으면 finalStr에 포함시키고 while문 끝냄.
				string tempSubText2 = strSentence.Substring(lastIndex + 1, strSentence.Length - lastIndex - 1);
				if (tempSubText2.Contains("^")) {
					strSentence = tempSubText2;
				}
				else
				{
					finalStr += tempSubText2;
					break;
				}
			}

			return finalStr;
		}
	}
}
