/*
 * Runs a picture-and-word matching quiz and then a review of every matched pair. LoadDiagramMatch
 * turns the diagram's link list into shuffled primary/secondary pairs. CoLoadQuiz then shows one
 * primary item against two candidate secondary items. A correct tap is posted to the server, both
 * audios are replayed through SelectMatchItem, and the quiz either advances curQuizDataitemIdx and
 * reloads or, after the last pair, posts the end request and starts CoCompleteQuestion, which lays
 * every pair out in matchSet and plays them according to audioPlayMode. listDiagramMatch,
 * curMatchSet, curQuizDataitemIdx and wrongCnt are shared by all these steps, so LoadDiagramMatch
 * must run before CoLoadQuiz; LoadDiagramMatchComplete and ReStartDiagramMatch go straight to the
 * review.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using DG.Tweening;
using Lorleria;
using Lorleria.Http;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Diagram.Match
{
	public class DiagramMatchObject : MonoBehaviour
	{
		/// <summary>
		/// Both modes are overwritten from PlayerPrefs by SetLocaleMode each time the review
		/// starts, so inspector values only matter before that.
		/// </summary>
		[HeaderAttribute("[ Setting Locale & Audio ]")]
		public EnumTypes.DiagramLanguageMode					languageMode;
		public EnumTypes.DiagramAudioPlayMode					audioPlayMode;

		/// <summary>
		/// One entry per link. Index i here is shown by matchSet.setItems[i] in the review, so
		/// setItems needs at least as many entries as there are links.
		/// </summary>
		[SerializeField]	private List<DiagramQuestionSetDao>	listDiagramMatch = new List<DiagramQuestionSetDao>();
		/// <summary>
		/// Holds every secondary item in link order; it is cleared together with listDiagramMatch
		/// in LoadDiagramMatch.
		/// </summary>
		private List<DiagramQuestionDao>						examples = new List<DiagramQuestionDao>();

		/// <summary>
		/// Direction audio; CoLoadQuiz plays it only when loading the first pair.
		/// </summary>
		private string											_directionAudioPath = "";

		/// <summary>
		/// PlayerPrefs key for the language mode index; a missing key reads as 0, the first enum
		/// value.
		/// </summary>
		[SerializeField]	private string						saveKeywordLanguage = "idxSeletedLanguage";
							/// <summary>
							/// Blue marks highlighted pairs and gray marks dimmed ones; the primary
							/// colours are used on question cards and the secondary colours on
							/// example cards.
							/// </summary>
							private Color						primaryBlue			= Extention.hexToColor("#445BCE");
							private Color						secondaryBlue		= Extention.hexToColor("#3594FF");
							private Color						primaryGray			= Extention.hexToColor("#9B9B9B");
							private Color						secondaryGray 		= Extention.hexToColor("#C3C3C3");
		/// <summary>
		/// PlayerPrefs key for the audio play mode index, also defaulting to 0.
		/// </summary>
		[SerializeField]	private string						saveKeywordAudio 	= "idxSeletedAudio";
		
		public 	TextMeshProUGUI				textNum;
		public 	TextMeshProUGUI				textDirection;
		public 	MatchSetObject				matchSet;
		
		[SerializeField]	private QuestionCard					questionCard;
		[SerializeField]	private ExampleCard						exampleCard;
		[SerializeField]	private HorizontalLayoutGroup 			layoutH;
		/// <summary>
		/// Hidden each time the quiz advances to another pair and again once the review finishes.
		/// </summary>
		[HideInInspector]	public	  Button						btnNextSubDiagram;
		
		public	  Action						onStartAction;
		/// <summary>
		/// Invoked once, after the end request succeeds and before the review starts.
		/// </summary>
		public	  Action						onCorrectQuiz;
		
		/// <summary>
		/// Zero-based index into listDiagramMatch of the pair on screen; textNum shows it plus one.
		/// </summary>
		public	  int							curQuizDataitemIdx;
		/// <summary>
		/// Only LoadDiagramMatch, LoadDiagramMatchComplete and ReStartDiagramMatch reset this, not
		/// CoLoadQuiz, so the count sent with each answer covers every wrong tap since the last
		/// reset.
		/// </summary>
		public	  int							wrongCnt;
		public	  int							totalItemCnt;
		
		/// <summary>
		/// Set true when the review starts; only LoadDiagramMatch sets it back to false.
		/// </summary>
		public	  bool							bIsCompleteMatch;
		
		/// <summary>
		/// Pair currently asked; RequestBookDiagramMatchAnswer reads its primary word.
		/// </summary>
		private	  DiagramQuestionSetDao			curMatchSet;
		/// <summary>
		/// studySec is the whole seconds between these two stamps.
		/// </summary>
		private	  DateTime						_startTime;
		private	  DateTime						_endTime;

		/// <summary>
		/// Needs direction, directionAudio, at least two sentenceList entries (the card titles) and
		/// linkList; the quiz itself starts with CoLoadQuiz.
		/// </summary>
		public void LoadDiagramMatch(DiagramDao _diagramDao)
		{
			if (!string.IsNullOrEmpty(_diagramDao.direction))
			{
				textDirection.text = _diagramDao.direction;
			}
			else
			{
				textDirection.text = "";
			}

			_directionAudioPath = _diagramDao.directionAudio;
			
			questionCard.textTitle.text = _diagramDao.sentenceList[0].sentence;
			exampleCard.textTitle.text	= _diagramDao.sentenceList[1].sentence;

			// Clears quiz state so a previous diagram's progress does not carry over.
			curQuizDataitemIdx	= 0;
			wrongCnt 			= 0;
			totalItemCnt 		= _diagramDao.linkList.Count;
			listDiagramMatch.Clear();
			examples.Clear();
			bIsCompleteMatch = false;
			
			for (int i = 0; i < totalItemCnt; i++)
			{
				DiagramQuestionSetDao newSetItem = new DiagramQuestionSetDao();
				
				DiagramQuestionDao primaryItem = new DiagramQuestionDao();
				primaryItem = _diagramDao.linkList[i].primary;
				
				DiagramQuestionDao secondaryItem = new DiagramQuestionDao();
				secondaryItem = _diagramDao.linkList[i].secondary;
				
				newSetItem.primary = primaryItem;
				newSetItem.secondary = secondaryItem;
				
				examples.Add(secondaryItem);
				listDiagramMatch.Add(newSetItem);
			}
			
			// Randomises the quiz order. The review that follows the quiz uses this same shuffled
			// order, while LoadDiagramMatchComplete uses link order.
			listDiagramMatch.Shuffle();
		}
		
		// 정답 확인
		public void LoadDiagramMatchComplete(DiagramDao _diagramDao, Action _OnComplete)
		{
			curQuizDataitemIdx 	= 0;
			wrongCnt 			= 0;
			totalItemCnt 		= _diagramDao.linkList.Count;
			listDiagramMatch.Clear();
			
			for (int i = 0; i < totalItemCnt; i++)
			{
				DiagramQuestionSetDao newSetItem = new DiagramQuestionSetDao();
				
				DiagramQuestionDao primaryItem = new DiagramQuestionDao();
				primaryItem = _diagramDao.linkList[i].primary;
				
				DiagramQuestionDao secondaryItem = new DiagramQuestionDao();
				secondaryItem = _diagramDao.linkList[i].secondary;
				
				newSetItem.primary 		= primaryItem;
				newSetItem.secondary 	= secondaryItem;

				listDiagramMatch.Add(newSetItem);
			}

			// CoLoadQuiz can leave this object's CanvasGroup at 0, so it is made visible before
			// the review draws into it.
			GetComponent<CanvasGroup>().alpha = 1f;
			
			// Stops any quiz or review coroutine that would otherwise keep changing the shared
			// cards; DOTween delayed calls are not affected.
			StopAllCoroutines();
			StartCoroutine(CoCompleteQuestion(_OnComplete));
		}
		
		// 다시 풀기
		public void ReStartDiagramMatch(Action _OnComplete)
		{
			ResetDiagramMatchCard();
			curQuizDataitemIdx 	= 0;
			wrongCnt 			= 0;
			StopAllCoroutines();
			StartCoroutine(CoCompleteQuestion(_OnComplete));
		}

		/// <summary>
		/// Shows the pair at curQuizDataitemIdx. Passing true skips the direction audio; the
		/// correct-answer path does this for every pair after the first.
		/// </summary>
		public IEnumerator CoLoadQuiz(bool _bIsNextQuiz = false)
		{
			AppManager.Instance.EnableSpinnerUI(true);
			
			// Hidden with the spinner on until every image callback has fired; it is revealed
			// after the wait loop below.
			GetComponent<CanvasGroup>().alpha = 0f;
			matchSet.gameObject.SetActive(false);
			
			layoutH.gameObject.SetActive(true);
			layoutH.spacing = 100f;
			
			exampleCard.objConnectLine.SetActive(false);
			exampleCard.GetComponent<Image>().enabled = false;
			
			// 초기에 모두 숨김
			questionCard.matchItem.btnItem.onClick.RemoveAllListeners();

			// Options are active but transparent; each one's own alpha goes to 1 inside its load
			// callback.
			for (int i = 0; i < exampleCard.matchItems.Count; i++)
			{
				exampleCard.matchItems[i].gameObject.SetActive(true);
				
				exampleCard.matchItems[i].GetComponent<CanvasGroup>().alpha = 0f;
			}
			
			// 순번 업데이트
			textNum.text = (curQuizDataitemIdx + 1).ToString();
			
			// 현재문제 데이터
			curMatchSet = listDiagramMatch[curQuizDataitemIdx];
			
			// 샘플 데이터
			List<int> idxList = new List<int>();
			for (int i = 0; i < listDiagramMatch.Count; i++)
			{
				idxList.Add(i);
			}
			// Removes the current pair's index and shuffles the rest, so idxList[0] picks the
			// distractor. Example: with 4 pairs and index 2, idxList {0,1,3} may shuffle to
			// {3,0,1}, and pair 3's secondary becomes the wrong option.
			idxList.Remove(curQuizDataitemIdx);
			idxList.Shuffle();
			
			yield return new WaitForEndOfFrame();
			
			List<DiagramQuestionDao> _examples = new List<DiagramQuestionDao>();
			
			// 현재문제 정답
			_examples.Add(curMatchSet.secondary);
			
			// 오답 보기
			_examples.Add(listDiagramMatch[idxList[0]].secondary);
			
			// Shuffled so the correct option is not always in the first slot.
			_examples.Shuffle();
			
			yield return new WaitForEndOfFrame();
			
			int completeLoadImageCnt = 0;
			// One callback from the question card plus one per example item. The loop below reads
			// _examples[idx] for each matchItems entry, and _examples has two entries, so
			// exampleCard must hold two items for the count to be reached.
			int totalLoadImageCnt = exampleCard.matchItems.Count + 1;
			
			// 보기 모두 데이터 세팅
			questionCard.matchItem.SetData(
				curMatchSet.primary.word
				, curMatchSet.primary.image
				, curMatchSet.primary.audio
				, () => 
				{
					// 이미지 로드 완료
					questionCard.matchItem.SetDefaultQuestion();
					questionCard.soundBox.textWord.text = curMatchSet.primary.word;
					questionCard.soundBox.textSoundWord.text = curMatchSet.primary.word;
					completeLoadImageCnt++;
				});
			
			yield return new WaitForEndOfFrame();
			
			// Captured for the option callbacks, which decide correctness by word and not by slot.
			string _answer = curMatchSet.secondary.word;
			
			exampleCard.soundBox.textWord.text = curMatchSet.secondary.word;
			exampleCard.soundBox.textSoundWord.text = curMatchSet.secondary.word;
			
			// Start of the answer timer that RequestBookDiagramMatchAnswer reads.
			_startTime 		= DateTime.Now;
			// Shared input lock for all options of this pair, and the first tap sets it. Only the
			// wrong-answer path clears it again; after a correct tap the next CoLoadQuiz creates a
			// fresh lock.
			bool _bIsLookInput		= false;
			
			for (int i = 0; i < exampleCard.matchItems.Count; i++)
			{
				// Copied per iteration so each callback and listener keeps its own slot.
				int idx = i;
				
				exampleCard.matchItems[idx].SetData(
					_examples[idx].word
					, _examples[idx].image
					, _examples[idx].audio
					, () => 
					{
						// 이미지 로드 완료
						completeLoadImageCnt++;
						
						// The comparison ignores case, so "Apple" matches "apple". If the
						// distractor pair has the same word, both options count as correct.
						exampleCard.matchItems[idx].bIsCorrect = _answer.ToLower().Equals(_examples[idx].word.ToLower());
						exampleCard.matchItems[idx].SetDefaultExample();
						// Buttons are reused across pairs, so old listeners are removed first;
						// otherwise one tap would fire handlers for earlier pairs.
						exampleCard.matchItems[idx].btnItem.onClick.RemoveAllListeners();
						int _btnIdx = idx;
						exampleCard.matchItems[idx].btnItem.onClick.AddListener(
							delegate
							{
								if (_bIsLookInput) return;
								_bIsLookInput = true;

								AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select");

								if (exampleCard.matchItems[_btnIdx].bIsCorrect)
								{
									// 정답 클릭
									AppManager.Instance.PlayEffect("sound_studycommon_sfx_answer");
									
									exampleCard.matchItems[_btnIdx].SetCorrect();
									questionCard.matchItem.objBgFeedback.SetActive(true);
									
									for (int j = 0; j < exampleCard.matchItems.Count; j++)
									{
										if (_btnIdx != j)
										{
											exampleCard.matchItems[j].SetGray();
											exampleCard.matchItems[j].imgLine.gameObject.SetActive(false);
										}
									}
									
									// The chain runs only when the server reports success:
									// SelectMatchItem replays both audios, then the quiz advances
									// or finishes.
									RequestBookDiagramMatchAnswer(() => StartCoroutine(SelectMatchItem(() =>
									 {
										 // With 3 pairs, index 0 or 1 moves to the next pair, and
										 // index 2 takes the end path.
										 if (curQuizDataitemIdx < listDiagramMatch.Count - 1)
										 {
											 btnNextSubDiagram.gameObject.SetActive(false);
											 curQuizDataitemIdx += 1;
											 // Stops the finished SelectMatchItem and any other
											 // coroutine before loading the next pair.
											 StopAllCoroutines();
											 StartCoroutine(CoLoadQuiz(true));
										 }
										 else
										 {
											 // End request, then onCorrectQuiz, then the review.
											 // When the review finishes, each row's button is
											 // wired to replay that pair.
											 RequestBookDiagramEnd(() =>
											 {
												 if (onCorrectQuiz != null) onCorrectQuiz.Invoke();
												 StartCoroutine(CoCompleteQuestion(() =>
												 {
														btnNextSubDiagram.gameObject.SetActive(false);
													foreach (MatchItemSet item in matchSet.setItems)
													{
														item.btnItem.onClick.RemoveAllListeners();
														// A tap disables every row button until
														// SelectMatchSetItem finishes, so two replays cannot
														// overlap.
														item.btnItem.onClick.AddListener(
															delegate {
																foreach (MatchItemSet _item in matchSet.setItems)
																{
																	_item.btnItem.interactable = false;
																}
										
																StartCoroutine(SelectMatchSetItem(item, () =>
																{
																	foreach (MatchItemSet _item in matchSet.setItems)
																	{
																		_item.btnItem.interactable = true;
																	}
																}));
										
															});
													}
													
												 }));
											 });
										 }
									 })));
								}
								else
								{
									// 오답 클릭
									AppManager.Instance.PlayEffect("sound_studycommon_sfx_wrong");
									
									exampleCard.matchItems[_btnIdx].SetWrong();
									
									for (int j = 0; j < exampleCard.matchItems.Count; j++)
									{
										if (_btnIdx != j)
										{
											// The tapped wrong option keeps its wrong state; the
											// others are reset and their lines hidden.
											exampleCard.matchItems[j].SetDefaultExample();
											exampleCard.matchItems[j].imgLine.gameObject.SetActive(false);
										}
									}
									
									wrongCnt++;
									
									float delayedTime = 1.0f;
									// The last argument makes the 1 second delay ignore
									// Time.timeScale. After it, input unlocks and every option,
									// including the wrong one, returns to its default look.
									DOVirtual.DelayedCall( delayedTime, delegate {
										_bIsLookInput		= false;
										
										for(int j = 0; j < exampleCard.matchItems.Count; j++)
										{
											exampleCard.matchItems[j].SetDefaultExample();
										}
									}, true );
								}
							});

						// Each option appears as soon as its own data callback runs.
						exampleCard.matchItems[idx].GetComponent<CanvasGroup>().alpha = 1f;
					});
			}
			
			// No timeout: if any load callback never fires, the object stays hidden and the
			// spinner stays on.
			while (totalLoadImageCnt != completeLoadImageCnt)
			{
				yield return new WaitForEndOfFrame();
			}
			GetComponent<CanvasGroup>().alpha = 1f;
			
			AppManager.Instance.EnableSpinnerUI(false);

			// Direction audio is started but not awaited, so the quiz is usable while it plays.
			if ( !_bIsNextQuiz && !string.IsNullOrEmpty(_directionAudioPath) )
			{
				bool _soundEnd = false;
				AppManager.Instance.PlaySound(_directionAudioPath, () => {
					_soundEnd = true;
				});
			}
		}

		/// <summary>
		/// After a correct tap, waits 1 second, marks the correct option and dims the rest, then
		/// plays the question audio and the answer audio in turn. Each playback waits for its end
		/// callback. The fixed waits add 3.5 seconds before _OnComplete runs.
		/// </summary>
		private IEnumerator SelectMatchItem(Action _OnComplete)
		{
			yield return new WaitForSeconds(1.0f);
			
			foreach (DiagramMatchItem item in exampleCard.matchItems)
			{
				if(item.bIsCorrect)
				{
					item.SetCorrect();
					exampleCard.linkAnswerItem = item;
					// Moves the example sound box under the correct option. offsetMin (0,0) and
					// offsetMax (0,174) stretch it over that item and 174 units above its top
					// edge.
					exampleCard.soundBox.transform.SetParent(exampleCard.linkAnswerItem.transform);
					exampleCard.soundBox.GetComponent<RectTransform>().offsetMin = new Vector2(0f, 0f);
					exampleCard.soundBox.GetComponent<RectTransform>().offsetMax = new Vector2(0f, 174f);
				}
				else
				{
					item.SetGray();
				}
			}
			// Uses whichever item the loop stored as correct; if none was marked, the previous
			// linkAnswerItem is used.
			exampleCard.linkAnswerItem.textWord.fontSize = 42;
			
			yield return new WaitForSeconds(1.0f);
			
			bool _soundEnd = false;
			
			// 사운드 셋팅 시 왼쪽 텍스트 폰트 크기 조정
			questionCard.matchItem.textWord.fontSize = 42;
			questionCard.soundBox.gameObject.SetActive(true);
			// The third argument receives the clip length, which drives the sound box display; the
			// box hides when playback ends.
			AppManager.Instance.PlaySound( questionCard.matchItem.urlAudio, () => {
				_soundEnd = true;
				questionCard.soundBox.gameObject.SetActive(false);
			}, soundLength => {
				questionCard.soundBox.ShowSoundBox(soundLength, false);
			} );
			while (!_soundEnd)
			{
				yield return null;
			}
			
			yield return new WaitForSeconds(0.5f);

			_soundEnd = false;
			exampleCard.soundBox.gameObject.SetActive(true);
			AppManager.Instance.PlaySound( exampleCard.linkAnswerItem.urlAudio, () => {
				_soundEnd = true;
				exampleCard.soundBox.gameObject.SetActive(false);
			}, soundLength => {
				exampleCard.soundBox.ShowSoundBox(soundLength, false);
			} );
			while (!_soundEnd)
			{
				yield return null;
			}
			
			yield return new WaitForSeconds(1.0f);
			
			if (_OnComplete != null) _OnComplete();
		}

		/// <summary>
		/// Same two-audio sequence as SelectMatchItem after a 2 second wait, but it does not
		/// re-mark items and relies on exampleCard.linkAnswerItem already being set.
		/// </summary>
		private IEnumerator RefleshMatchItem(Action _OnComplete)
		{
			yield return new WaitForSeconds(1.0f);
			
			yield return new WaitForSeconds(1.0f);
			
			bool _soundEnd = false;
			
			questionCard.soundBox.gameObject.SetActive(true);
			AppManager.Instance.PlaySound( questionCard.matchItem.urlAudio, () => {
				_soundEnd = true;
				questionCard.soundBox.gameObject.SetActive(false);
			}, soundLength => {
				questionCard.soundBox.ShowSoundBox(soundLength, false);
			} );
			while (!_soundEnd)
			{
				yield return null;
			}
			
			yield return new WaitForSeconds(0.5f);

			_soundEnd = false;
			exampleCard.soundBox.gameObject.SetActive(true);
			AppManager.Instance.PlaySound( exampleCard.linkAnswerItem.urlAudio, () => {
				_soundEnd = true;
				exampleCard.soundBox.gameObject.SetActive(false);
			}, soundLength => {
				exampleCard.soundBox.ShowSoundBox(soundLength, false);
			} );
			while (!_soundEnd)
			{
				yield return null;
			}
			
			yield return new WaitForSeconds(1.0f);
			
			if (_OnComplete != null) _OnComplete();
		}

		/// <summary>
		/// Review screen. Labels, images and sound boxes for every pair are filled into matchSet
		/// rows in listDiagramMatch order. It waits for all image callbacks, then highlights and
		/// plays the pairs in Manual or automatic mode before calling _OnComplete.
		/// </summary>
		private IEnumerator CoCompleteQuestion(Action _OnComplete = null)
		{
			// Reads the saved language and audio modes first, so the labels built below use the
			// current selection.
			SetLocaleMode();
			bIsCompleteMatch = true;
			
			AppManager.Instance.EnableSpinnerUI(true);
			
			matchSet.GetComponent<CanvasGroup>().alpha = 0f;
			matchSet.gameObject.SetActive(true);
			
			yield return new WaitForEndOfFrame();
			
			// Every row is hidden, and then only the first listDiagramMatch.Count rows are shown
			// again.
			foreach (MatchItemSet item in matchSet.setItems)
			{
				item.transform.parent.gameObject.SetActive(false);
			}
			
			int completeLoadImageCnt = 0;
			// Two callbacks per pair, one per card; 5 pairs need 10.
			int totalLoadImageCnt = listDiagramMatch.Count * 2;
			
			for (int i = 0; i < listDiagramMatch.Count; i++)
			{
				matchSet.setItems[i].transform.parent.gameObject.SetActive(true);
				matchSet.setItems[i].btnItem.onClick.RemoveAllListeners();
				
				MatchItemSet _item = matchSet.setItems[i];
				_item.textNum.text = (i + 1).ToString();
				_item.questionCard.GetComponent<Image>().color = primaryGray;
				// Kr mode shows the localised word; other modes show the original word.
				string setQuestionLocale = languageMode == EnumTypes.DiagramLanguageMode.Kr 
					? listDiagramMatch[i].primary.wordLocale 
					: listDiagramMatch[i].primary.word;
				
				_item.questionCard.matchItem.SetData(
					setQuestionLocale
					, listDiagramMatch[i].primary.image
					, listDiagramMatch[i].primary.audio
					, () =>
					{
						// 이미지 로드 완료
						_item.questionCard.matchItem.SetAnswerModeAll();
						completeLoadImageCnt++;
					});
				
				// In EnKr mode the localised word goes into the sub-label, and "[ Empty ]" is used
				// when none exists.
				if (languageMode == EnumTypes.DiagramLanguageMode.EnKr)
				{
					if (_item.questionCard.soundBox.objSubLocaleBox != null && _item.questionCard.soundBox.textSubLocaleWord != null)
					_item.questionCard.soundBox.textSubLocaleWord.text = string.IsNullOrEmpty(listDiagramMatch[i].primary.wordLocale) 
						? "[ Empty ]" 
						: listDiagramMatch[i].primary.wordLocale; 
				}
				_item.questionCard.soundBox.textWord.text = setQuestionLocale;
				_item.questionCard.soundBox.textSoundWord.text = setQuestionLocale;
				
				_item.exampleCard.GetComponent<Image>().color = secondaryGray;
				// In the review, each example card always uses its first match item as the answer
				// slot.
				_item.exampleCard.linkAnswerItem = _item.exampleCard.matchItems[0];
				
				string setExampleLocale = languageMode == EnumTypes.DiagramLanguageMode.Kr 
					? listDiagramMatch[i].secondary.wordLocale 
					: listDiagramMatch[i].secondary.word;
				
				_item.exampleCard.linkAnswerItem.SetData(
					setExampleLocale
					, listDiagramMatch[i].secondary.image
					, listDiagramMatch[i].secondary.audio
					, () =>
					{
						// 이미지 로드 완료
						_item.exampleCard.linkAnswerItem.SetAnswerModeAll();
						completeLoadImageCnt++;
					});
				
				if (languageMode == EnumTypes.DiagramLanguageMode.EnKr)
				{
					if (_item.exampleCard.soundBox.objSubLocaleBox != null && _item.exampleCard.soundBox.textSubLocaleWord != null)
					_item.exampleCard.soundBox.textSubLocaleWord.text = string.IsNullOrEmpty(listDiagramMatch[i].secondary.wordLocale) 
						? "[ Empty ]" 
						: listDiagramMatch[i].secondary.wordLocale;
				}
				_item.exampleCard.soundBox.textWord.text = setExampleLocale;
				_item.exampleCard.soundBox.textSoundWord.text = setExampleLocale;
			}

			// Hides the single-pair quiz layout, since the review replaces it.
			if (layoutH != null)
				layoutH.gameObject.SetActive(false);

			while (totalLoadImageCnt != completeLoadImageCnt)
			{
				yield return new WaitForEndOfFrame();
			}
			matchSet.GetComponent<CanvasGroup>().alpha = 1f;
			
			AppManager.Instance.EnableSpinnerUI(false);

			// Manual mode highlights every row at once and plays no audio, so rows are replayed
			// only through their buttons. In EnKr it shows every sound box and sub-label for 2
			// seconds first.
			if (audioPlayMode == EnumTypes.DiagramAudioPlayMode.Manual)
			{
				for (int i = 0; i < matchSet.setItems.Count; i++)
				{
					matchSet.setItems[i].questionCard.GetComponent<Image>().color = primaryBlue;
					matchSet.setItems[i].questionCard.matchItem.imgPic.gameObject.SetActive(true);
					matchSet.setItems[i].questionCard.matchItem.imgPicGrayScale.gameObject.SetActive(false);
					
					matchSet.setItems[i].exampleCard.GetComponent<Image>().color = secondaryBlue;
					matchSet.setItems[i].exampleCard.linkAnswerItem.imgPic.gameObject.SetActive(true);
					matchSet.setItems[i].exampleCard.linkAnswerItem.imgPicGrayScale.gameObject.SetActive(false);
				}
				
				if (languageMode == EnumTypes.DiagramLanguageMode.EnKr)
				{
					foreach (MatchItemSet item in matchSet.setItems)
					{
						item.questionCard.soundBox.gameObject.SetActive(true);
						if (item.questionCard.soundBox.objSubLocaleBox != null)
						{
							item.questionCard.soundBox.objSubLocaleBox.SetActive(true);
						}
						
						item.exampleCard.soundBox.gameObject.SetActive(true);
						if (item.exampleCard.soundBox.objSubLocaleBox != null)
						{
							item.exampleCard.soundBox.objSubLocaleBox.SetActive(true);
						}
					}
					
					yield return new WaitForSeconds(2f);
					
					foreach (MatchItemSet item in matchSet.setItems)
					{
						item.questionCard.soundBox.gameObject.SetActive(false);
						if (item.questionCard.soundBox.objSubLocaleBox != null)
						{
							item.questionCard.soundBox.objSubLocaleBox.SetActive(false);
						}
						
						item.exampleCard.soundBox.gameObject.SetActive(false);
						if (item.exampleCard.soundBox.objSubLocaleBox != null)
						{
							item.exampleCard.soundBox.objSubLocaleBox.SetActive(false);
						}
					}
				}
				
				yield return new WaitForSeconds(1.0f);
				
				if (_OnComplete != null) _OnComplete();
			}
			else
			{
				// Automatic mode plays pairs one at a time in row order. The break stops after the
				// last used row, so unused rows get no audio.
				int idx = 0;
				foreach (MatchItemSet item in matchSet.setItems)
				{
					if (idx >= listDiagramMatch.Count) break;
					yield return new WaitForSeconds(1.0f);
					
					// Only row idx stays blue with colour images; every other row turns gray with
					// grayscale images while this pair plays.
					for (int i = 0; i < matchSet.setItems.Count; i++)
					{
						if (i == idx)
						{
							matchSet.setItems[i].questionCard.GetComponent<Image>().color = primaryBlue;
							matchSet.setItems[i].questionCard.matchItem.imgPic.gameObject.SetActive(true);
							matchSet.setItems[i].questionCard.matchItem.imgPicGrayScale.gameObject.SetActive(false);
							
							matchSet.setItems[i].exampleCard.GetComponent<Image>().color = secondaryBlue;
							matchSet.setItems[i].exampleCard.linkAnswerItem.imgPic.gameObject.SetActive(true);
							matchSet.setItems[i].exampleCard.linkAnswerItem.imgPicGrayScale.gameObject.SetActive(false);
						}
						else
						{
							matchSet.setItems[i].questionCard.GetComponent<Image>().color = primaryGray;
							matchSet.setItems[i].questionCard.matchItem.imgPic.gameObject.SetActive(false);
							matchSet.setItems[i].questionCard.matchItem.imgPicGrayScale.gameObject.SetActive(true);
							
							matchSet.setItems[i].exampleCard.GetComponent<Image>().color = secondaryGray;
							matchSet.setItems[i].exampleCard.linkAnswerItem.imgPic.gameObject.SetActive(false);
							matchSet.setItems[i].exampleCard.linkAnswerItem.imgPicGrayScale.gameObject.SetActive(true);
						}
					}
					
					bool _soundEnd = false;
					
					item.questionCard.soundBox.gameObject.SetActive(true);
					AppManager.Instance.PlaySound( item.questionCard.matchItem.urlAudio, () => {
						_soundEnd = true;
						item.questionCard.soundBox.gameObject.SetActive(false);
					}, soundLength => {
						// The second argument is true only in EnKr mode.
						item.questionCard.soundBox.ShowSoundBox(soundLength, languageMode == EnumTypes.DiagramLanguageMode.EnKr);
					} );
					while (!_soundEnd)
					{
						yield return null;
					}
					
					yield return new WaitForSeconds(0.5f);

					_soundEnd = false;
					item.exampleCard.soundBox.gameObject.SetActive(true);
					AppManager.Instance.PlaySound( item.exampleCard.linkAnswerItem.urlAudio, () => {
						_soundEnd = true;
						item.exampleCard.soundBox.gameObject.SetActive(false);
					}, soundLength => {
						item.exampleCard.soundBox.ShowSoundBox(soundLength, languageMode == EnumTypes.DiagramLanguageMode.EnKr);
					} );
					while (!_soundEnd)
					{
						yield return null;
					}
					
					yield return new WaitForSeconds(1f);
					
					idx++;
				}
				// After the last pair, all rows are restored to blue with colour images.
				for (int i = 0; i < matchSet.setItems.Count; i++)
				{
					matchSet.setItems[i].questionCard.GetComponent<Image>().color = primaryBlue;
					matchSet.setItems[i].questionCard.matchItem.imgPic.gameObject.SetActive(true);
					matchSet.setItems[i].questionCard.matchItem.imgPicGrayScale.gameObject.SetActive(false);
					
					matchSet.setItems[i].exampleCard.GetComponent<Image>().color = secondaryBlue;
					matchSet.setItems[i].exampleCard.linkAnswerItem.imgPic.gameObject.SetActive(true);
					matchSet.setItems[i].exampleCard.linkAnswerItem.imgPicGrayScale.gameObject.SetActive(false);
				}
				
				yield return new WaitForSeconds(1f);
				
				if (_OnComplete != null) _OnComplete();
			}
		}

		/// <summary>
		/// Highlights the tapped row, plays its question audio and then its answer audio, and
		/// restores all rows to blue. Rows are matched by the number shown in textNum, set from the
		/// row position in CoCompleteQuestion.
		/// </summary>
		public IEnumerator SelectMatchSetItem(MatchItemSet item, Action _OnComplete)
		{
			for (int i = 0; i < matchSet.setItems.Count; i++)
			{
				if (matchSet.setItems[i].textNum.text.Equals(item.textNum.text))
				{
					matchSet.setItems[i].questionCard.GetComponent<Image>().color = primaryBlue;
					matchSet.setItems[i].questionCard.matchItem.imgPic.gameObject.SetActive(true);
					matchSet.setItems[i].questionCard.matchItem.imgPicGrayScale.gameObject.SetActive(false);
					
					matchSet.setItems[i].exampleCard.GetComponent<Image>().color = secondaryBlue;
					matchSet.setItems[i].exampleCard.linkAnswerItem.imgPic.gameObject.SetActive(true);
					matchSet.setItems[i].exampleCard.linkAnswerItem.imgPicGrayScale.gameObject.SetActive(false);
				}
				else
				{
					matchSet.setItems[i].questionCard.GetComponent<Image>().color = primaryGray;
					matchSet.setItems[i].questionCard.matchItem.imgPic.gameObject.SetActive(false);
					matchSet.setItems[i].questionCard.matchItem.imgPicGrayScale.gameObject.SetActive(true);
					
					matchSet.setItems[i].exampleCard.GetComponent<Image>().color = secondaryGray;
					matchSet.setItems[i].exampleCard.linkAnswerItem.imgPic.gameObject.SetActive(false);
					matchSet.setItems[i].exampleCard.linkAnswerItem.imgPicGrayScale.gameObject.SetActive(true);
				}
			}
			
			bool _soundEnd = false;
			
			item.questionCard.soundBox.gameObject.SetActive(true);
			AppManager.Instance.PlaySound( item.questionCard.matchItem.urlAudio, () => {
				_soundEnd = true;
				item.questionCard.soundBox.gameObject.SetActive(false);
			}, soundLength => {
				item.questionCard.soundBox.ShowSoundBox(soundLength, languageMode == EnumTypes.DiagramLanguageMode.EnKr);
			} );
			while (!_soundEnd)
			{
				yield return null;
			}
			
			yield return new WaitForSeconds(0.5f);

			_soundEnd = false;
			item.exampleCard.soundBox.gameObject.SetActive(true);
			AppManager.Instance.PlaySound( item.exampleCard.linkAnswerItem.urlAudio, () => {
				_soundEnd = true;
				item.exampleCard.soundBox.gameObject.SetActive(false);
			}, soundLength => {
				item.exampleCard.soundBox.ShowSoundBox(soundLength, languageMode == EnumTypes.DiagramLanguageMode.EnKr);
			} );
			while (!_soundEnd)
			{
				yield return null;
			}
			
			yield return new WaitForSeconds(1f);
			
			for (int i = 0; i < matchSet.setItems.Count; i++)
			{
				matchSet.setItems[i].questionCard.GetComponent<Image>().color = primaryBlue;
				matchSet.setItems[i].questionCard.matchItem.imgPic.gameObject.SetActive(true);
				matchSet.setItems[i].questionCard.matchItem.imgPicGrayScale.gameObject.SetActive(false);
				
				matchSet.setItems[i].exampleCard.GetComponent<Image>().color = secondaryBlue;
				matchSet.setItems[i].exampleCard.linkAnswerItem.imgPic.gameObject.SetActive(true);
				matchSet.setItems[i].exampleCard.linkAnswerItem.imgPicGrayScale.gameObject.SetActive(false);
			}
			
			if (_OnComplete != null) _OnComplete();
		}

		/// <summary>
		/// Posts one answer, sending the current pair's primary word and the current wrongCnt.
		/// _callback runs only when IsSucess accepts the result.
		/// </summary>
		private void RequestBookDiagramMatchAnswer(CallbackEmptyParam _callback)
		{
			RequestDao req 			= new RequestDao();
			req.accessKey 			= RequestManager.Instance.responseLoginDao.account.accessKey;
			req.diagram				= new RequestBookDiagramDao();
			req.diagram.studyIndex	= AppManager.Instance.selectedBookItemDao.diagram.studyIndex;
			req.diagram.wrongCount	= wrongCnt;
			req.diagram.word		= curMatchSet.primary.word;
			
			Debug.Log("RequestBookDiagramAnswer word  : " + req.diagram.word);
			Debug.Log("RequestBookDiagramAnswer wrongCount  : " + req.diagram.wrongCount);
			
			_endTime = DateTime.Now;
			TimeSpan span = _endTime - _startTime;
			// The cast truncates: 12.8 seconds is sent as 12.
			req.diagram.studySec	= (int)span.TotalSeconds;
			
			RequestManager.Instance.doPost(Constants.urlBookStemDiagramAnswer, req,
				(HTTPResponse res, ResponseDao responseDao) =>
				{
					ResultDao result = responseDao.result;
					Debug.Log($"<color=green>result resultMsg </color> : {result.message}");
					Debug.Log($"<color=green>result resultCode</color> : {result.resultCode}");
					
					if (ResultDao.IsSucess(result))
					{
						if (_callback != null) _callback();
					}
				},
				(errorReq, errorRes) =>
				{

				});
		}
		
		/// <summary>
		/// Posts the end of the diagram with only the access key and study index; _callback runs
		/// only on a success result.
		/// </summary>
		private void RequestBookDiagramEnd(CallbackEmptyParam _callback)
		{
			RequestDao req 			= new RequestDao();
			req.accessKey 			= RequestManager.Instance.responseLoginDao.account.accessKey;
			req.diagram				= new RequestBookDiagramDao();
			req.diagram.studyIndex	= AppManager.Instance.selectedBookItemDao.diagram.studyIndex;
			RequestManager.Instance.doPost(Constants.urlBookStemDiagramEnd, req,
				(HTTPResponse res, ResponseDao responseDao) =>
				{
					ResultDao result = responseDao.result;
					Debug.Log($"<color=green>result resultMsg </color> : {result.message}");
					Debug.Log($"<color=green>result resultCode</color> : {result.resultCode}");
					
					if (ResultDao.IsSucess(result))
					{
						if (_callback != null) _callback();
					}
				},
				(errorReq, errorRes) =>
				{

				});
		}
		
		/// <summary>
		/// Loads the saved modes, then stops and hides the sound boxes of the rows in use, so no
		/// playback from an earlier pass keeps running.
		/// </summary>
		public void SetLocaleMode()
		{
			languageMode = (EnumTypes.DiagramLanguageMode) PlayerPrefs.GetInt(saveKeywordLanguage, 0);
			audioPlayMode = (EnumTypes.DiagramAudioPlayMode) PlayerPrefs.GetInt(saveKeywordAudio, 0);
			
			for (int i = 0; i < listDiagramMatch.Count; i++)
			{
				MatchItemSet item = matchSet.setItems[i];
				
				item.questionCard.soundBox.StopSoundBox();
				item.exampleCard.soundBox.StopSoundBox();

				item.questionCard.soundBox.gameObject.SetActive(false);
				item.exampleCard.soundBox.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Hides the review and every row, stops the sound boxes of the rows in use and ends all
		/// coroutines of this object. It does not clear pairs or counters.
		/// </summary>
		public void ResetDiagramMatchCard()
		{
			matchSet.GetComponent<CanvasGroup>().alpha = 0f;
			
			foreach (MatchItemSet item in matchSet.setItems)
			{
				item.transform.parent.gameObject.SetActive(false);
			}
			
			for (int i = 0; i < listDiagramMatch.Count; i++)
			{
				MatchItemSet item = matchSet.setItems[i];
				
				item.questionCard.soundBox.StopSoundBox();
				item.exampleCard.soundBox.StopSoundBox();

				item.questionCard.soundBox.gameObject.SetActive(false);
				item.exampleCard.soundBox.gameObject.SetActive(false);
			}
			
			StopAllCoroutines();
		}
    }
}
