/*
 * Runs a listening quiz in Unity: a word's audio plays and the learner picks its meaning from up
 * to four shuffled choices. LoadQuiz(QuizQuestionDao) fills the question and item lists, and
 * CoLoadQuiz or CoLoadNextQuizList builds the choices, reveals them, plays the audio and only then
 * clears bIsLockInput. ClickItem hands the pick to CoActionSelectedItems. A wrong pick bumps
 * wrongCnt and reshuffles the choices. A right pick posts the result, and on success it shows the
 * next button, which advances curQuizDataitemIdx and starts CoLoadNextQuizList. CoSoundPlay
 * animates the wave images while audio plays.
 */
using DG.Tweening;
using Lorleria;
using Lorleria.Http;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram
{
	public class QuizVocabularySound : MonoBehaviour
	{
		/// <summary>
		/// Items that are asked as questions: those in itemList whose idx is absent from
		/// answerList. CoLoadQuiz shuffles it, and curQuizDataitemIdx indexes it.
		/// </summary>
		[SerializeField]
		private System.Collections.Generic.List<Lorleria.Http.QuizItemListDao> quizDataQuestionList = new System.Collections.Generic.List<Lorleria.Http.QuizItemListDao>();

		/// <summary>
		/// Every item of the quiz, used as the pool that wrong choices are drawn from.
		/// </summary>
		[SerializeField]
		private System.Collections.Generic.List<Lorleria.Http.QuizItemListDao> quizDataItemList = new System.Collections.Generic.List<Lorleria.Http.QuizItemListDao>();

		/// <summary>
		/// Choices for the current question: the question item first, then up to three items with a
		/// different idx, then shuffled, so at most four entries.
		/// </summary>
		[SerializeField]
		private System.Collections.Generic.List<Lorleria.Http.QuizItemListDao> quizDataExamples = new System.Collections.Generic.List<Lorleria.Http.QuizItemListDao>();

		/// <summary>
		/// Set by GetAnswerExampleIndex on the QuizServerData path; it keeps its previous value
		/// when the letter is not a to d.
		/// </summary>
		private int idxAnswer;

		/// <summary>
		/// Position in quizDataQuestionList. LoadQuiz(QuizQuestionDao) resets it to 0 and the next
		/// button increments it.
		/// </summary>
		public int curQuizDataitemIdx;

		public int itemIdx;

		/// <summary>
		/// Wrong picks on the current question. It is reset on each load and sent as wrongCount.
		/// </summary>
		public int wrongCnt;

		public int totalItemCnt;

		private GameObject thisGO;

		/// <summary>
		/// Played once before the question audio, in CoLoadQuiz only.
		/// </summary>
		private string _directionAudioPath = "";

		private string _questionAudioPath = "";

		public TextMeshProUGUI textDirection;

		/// <summary>
		/// Choice views. Awake binds index i to ClickItem(i), and the load coroutines fill the
		/// first quizDataExamples.Count entries, so the list needs at least that many.
		/// </summary>
		public System.Collections.Generic.List<QuizComprehensionItem> sentences = new System.Collections.Generic.List<QuizComprehensionItem>();

		[HideInInspector]
		public UnityEngine.UI.Button btnNextSubDiagram;

		/// <summary>
		/// Parent of the choice transforms; their sibling order is the order shown on screen.
		/// </summary>
		[SerializeField]
		private Transform tfContents;

		private string answer = "";

		/// <summary>
		/// Invoked after the server accepts each correct answer, the last question included.
		/// </summary>
		public System.Action onCorrectQuiz;

		/// <summary>
		/// Set only in LoadQuiz(QuizQuestionDao), so studySec counts from the start of the whole
		/// quiz, not the current question.
		/// </summary>
		private DateTime _startTime;

		private DateTime _endTime;

		public GameObject objBtnSound;

		[SerializeField]
		private GameObject[] objSoundWaves;

		/// <summary>
		/// Index 0 is the idle icon and index 1 the playing icon.
		/// </summary>
		[SerializeField]
		private Sprite[] spritesSoundBtn;

		/// <summary>
		/// True while the choices are revealed and audio plays; ClickItem and the replay button
		/// return at once while it is set.
		/// </summary>
		[SerializeField]
		private bool bIsLockInput;

		public void Awake()
		{
			thisGO = base.gameObject;
			for (var i = 0; i < this.sentences.Count; i++)
			{
				// The copy gives each lambda its own index; capturing i directly would share one
				// variable across all listeners.
				int _idxBtn = i;
				this.sentences[i].imgBg.GetComponent<Button>().onClick.AddListener(() =>
				{
					this.ClickItem(_idxBtn);
				});
			}
			// Input stays locked until a load coroutine finishes its audio.
			this.bIsLockInput = true;
		}

		private void OnEnable()
		{
			// Each activation re-locks input and disables replay until a load coroutine re-enables
			// them.
			this.bIsLockInput = true;
			this.objBtnSound.GetComponent<Button>().interactable = false;
		}

		public void ClickItem(int _idxBtn)
		{
			// All choice buttons are disabled before the coroutine runs, so only one pick is
			// handled at a time. If _idxBtn matches no entry, they stay disabled and nothing else
			// happens.
			if (this.bIsLockInput)
			{
				return;
			}
			AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select", 0.5f);
			Debug.Log(string.Format("ClickItem  {0}", _idxBtn));
			foreach (QuizComprehensionItem temp in this.sentences)
			{
				temp.imgBg.GetComponent<Button>().interactable = false;
			}
			for (var i = 0; i < this.sentences.Count; i++)
			{
				QuizComprehensionItem item = this.sentences[i];
				if (i == _idxBtn)
				{
					StartCoroutine(this.CoActionSelectedItems(item));
					return;
				}
			}
		}

		/// <summary>
		/// Choices stay disabled after a correct pick, because only the load coroutines set them
		/// interactable again. After a wrong pick they are re-enabled at the end of this method.
		/// </summary>
		private IEnumerator CoActionSelectedItems(QuizComprehensionItem _item)
		{
			if (_item.bIsCorrect)
			{
				AppManager.Instance.PlayEffectNoOneShot("sound_studycommon_sfx_answer", 0.5f);
				_item.SetCorrectExample();
				yield return new WaitForSeconds(1f);
				_item.CheckExamTextLine();
				// The callback runs only after the server confirms the answer.
				this.RequestBookQuizAnswer(delegate
				{
					// The next button appears only when the question is not the last one. With 5
					// questions, indexes 0 to 3 show it and index 4 only fires onCorrectQuiz.
					if (this.curQuizDataitemIdx < this.quizDataQuestionList.Count - 1)
					{
						this.btnNextSubDiagram.gameObject.SetActive(true);
						AppManager.Instance.PlayEffect("sound_studycommon_sfx_next", 0.5f);
						// Pop effect: the button scales up to 1.5 over 0.1 s, then back to 1 over
						// 0.25 s.
						this.btnNextSubDiagram.transform.DOScale(Vector3.one * 1.5f, 0.1f).SetEase(Ease.InBack).OnComplete(delegate
						{
							this.btnNextSubDiagram.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).OnComplete(delegate
							{
							});
						});
						// Clearing the old listeners first keeps one handler per correct answer;
						// otherwise a click would increment the index once per stacked handler.
						this.btnNextSubDiagram.GetComponent<Button>().onClick.RemoveAllListeners();
						this.btnNextSubDiagram.GetComponent<Button>().onClick.AddListener(delegate
						{
							AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);
							// Locking before the increment and the reload makes clicks during the
							// reload a no-op.
							this.bIsLockInput = true;
							this.curQuizDataitemIdx++;
							StartCoroutine("CoLoadNextQuizList");
							this.btnNextSubDiagram.gameObject.SetActive(false);
						});
					}
					if (this.onCorrectQuiz != null)
					{
						this.onCorrectQuiz();
					}
				});
			}
			else
			{
				AppManager.Instance.PlayEffect("sound_studycommon_sfx_wrong", 0.5f);
				wrongCnt++;
				_item.SetWrongExample();
				// Waits for the frame to end so the wrong-state change is in place before
				// CheckExamTextLine reads the item.
				yield return new WaitForEndOfFrame();
				_item.CheckExamTextLine();
				yield return new WaitForSeconds(0.5f);
				// Hides the choices one per frame, then reorders them while they are invisible.
				for (int i = 0; i < this.tfContents.childCount; i++)
				{
					this.tfContents.GetChild(i).GetComponent<CanvasGroup>().alpha = 0f;
					yield return new WaitForEndOfFrame();
				}
				_item.SetDefaultExample();
				this.ShuffleItem();
				yield return new WaitForSeconds(0.5f);
				_item.CheckExamTextLine();
				// Fades the choices back in, 0.25 s apart, each with a tick sound.
				for (int i = 0; i < this.tfContents.childCount; i++)
				{
					AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);
					this.tfContents.GetChild(i).GetComponent<CanvasGroup>().alpha = 1f;
					yield return new WaitForSeconds(0.25f);
				}
				foreach (QuizComprehensionItem temp in this.sentences)
				{
					temp.imgBg.GetComponent<Button>().interactable = true;
				}
			}
			yield break;
		}

		/// <summary>
		/// Alternative entry point where the answer is a letter. The letter is mapped to an index,
		/// the example texts are copied into the matching sentences, and CoLoadQuiz then rebuilds
		/// the choices from quizDataQuestionList.
		/// </summary>
		public void LoadQuiz(QuizServerData _quizData)
		{
			this.bIsLockInput = true;
			this.answer = _quizData.answer;
			this.wrongCnt = 0;
			this.thisGO.GetComponent<CanvasGroup>().alpha = 0f;
			if (!string.IsNullOrEmpty(_quizData.direction))
			{
				this.textDirection.text = _quizData.direction;
			}
			else
			{
				this.textDirection.text = "";
			}
			_questionAudioPath = _quizData.question;
			GetAnswerExampleIndex(_quizData.answer.ToLower());
			// Needs the examples count to be no more than the number of sentences.
			for (var i = 0; i < _quizData.examples.Count; i++)
			{
				this.sentences[i].bIsCorrect = (this.idxAnswer == i);
				this.sentences[i].textSentence.text = _quizData.examples[i];
				this.sentences[i].SetDefaultExample();
			}
			StartCoroutine(this.CoLoadQuiz());
		}

		/// <summary>
		/// Shuffles the display order by moving each transform to the end in shuffled order. It
		/// then relabels them A. to E. by their new position; a sixth child or beyond keeps its old
		/// label.
		/// </summary>
		public void ShuffleItem()
		{
			List<Transform> contentsList = new List<Transform>();

			for (int i = 0; i < this.tfContents.childCount; i++)
			{
				contentsList.Add(this.tfContents.GetChild(i));
			}
			contentsList.Shuffle<Transform>();
			for (int i = 0; i < contentsList.Count; i++)
			{
				contentsList[i].SetAsLastSibling();
				if (i == 0)
				{
					contentsList[i].GetComponent<QuizComprehensionItem>().textNo.text = "A.";
				}
				else if (i == 1)
				{
					contentsList[i].GetComponent<QuizComprehensionItem>().textNo.text = "B.";
				}
				else if (i == 2)
				{
					contentsList[i].GetComponent<QuizComprehensionItem>().textNo.text = "C.";
				}
				else if (i == 3)
				{
					contentsList[i].GetComponent<QuizComprehensionItem>().textNo.text = "D.";
				}
				else if (i == 4)
				{
					contentsList[i].GetComponent<QuizComprehensionItem>().textNo.text = "E.";
				}
			}
		}

		/// <summary>
		/// Prepares data only and starts no coroutine. For example, with itemList idx 1 to 6 and
		/// answerList idx 2 and 5, the questions are 1, 3, 4 and 6 (totalItemCnt 4), and all six
		/// items stay in the pool for wrong choices.
		/// </summary>
		public void LoadQuiz(QuizQuestionDao _quizData)
		{
			this.objBtnSound.GetComponent<Button>().interactable = false;
			this._startTime = DateTime.Now;
			this.itemIdx = _quizData.idx;

			this.wrongCnt = 0;
			this.thisGO.GetComponent<CanvasGroup>().alpha = 0f;
			if (!string.IsNullOrEmpty(_quizData.direction))
			{
				this.textDirection.text = _quizData.direction;
			}
			else
			{
				this.textDirection.text = "";
			}
			_directionAudioPath = _quizData.directionAudio;
			for (int i = 0; i < this.tfContents.childCount; i++)
			{
				this.tfContents.GetChild(i).GetComponent<CanvasGroup>().alpha = 0f;
			}
			this.quizDataItemList.Clear();
			this.quizDataQuestionList.Clear();
			for (var i = 0; i < _quizData.itemList.Count; i++)
			{
				QuizItemListDao item = _quizData.itemList[i];
				this.quizDataItemList.Add(item);
				bool bIsQuestion = false;
				// Linear scan: an item becomes a question only if no answerList entry shares its
				// idx.
				foreach (QuizItemListDao temp in _quizData.answerList)
				{
					if (temp.idx == item.idx)
					{
						bIsQuestion = true;
						break;
					}
				}
				if (!bIsQuestion)
				{
					this.quizDataQuestionList.Add(item);
				}
			}
			this.totalItemCnt = this.quizDataQuestionList.Count;
			curQuizDataitemIdx = 0;
		}

		/// <summary>
		/// Shuffles the question order once here; CoLoadNextQuizList does not shuffle it, so this
		/// order holds for the rest of the quiz.
		/// </summary>
		public IEnumerator CoLoadQuiz()
		{
			this.objBtnSound.GetComponent<Button>().interactable = false;
			this.thisGO.GetComponent<CanvasGroup>().alpha = 1f;

			this.quizDataQuestionList.Shuffle<QuizItemListDao>();
			yield return new WaitForEndOfFrame();
			this._questionAudioPath = this.quizDataQuestionList[curQuizDataitemIdx].audio;
			string _answer = this.quizDataQuestionList[curQuizDataitemIdx].word.ToLower();
			this.quizDataExamples.Clear();
			this.quizDataExamples.Add(this.quizDataQuestionList[curQuizDataitemIdx]);
			int oriIdx = this.quizDataQuestionList[curQuizDataitemIdx].idx;
			this.quizDataItemList.Shuffle<QuizItemListDao>();
			// Takes shuffled items until four choices exist. With only three distinct idx values
			// in the pool, the result is the question plus two others.
			foreach (QuizItemListDao item in quizDataItemList)
			{
				if (item.idx != oriIdx)
				{
					this.quizDataExamples.Add(item);
					if (this.quizDataExamples.Count == 4)
					{
						break;
					}
				}
			}
			yield return new WaitForEndOfFrame();
			this.quizDataExamples.Shuffle<QuizItemListDao>();
			yield return new WaitForEndOfFrame();

			foreach (QuizComprehensionItem item in this.sentences)
			{
				item.GetComponent<CanvasGroup>().alpha = 0f;
			}
			// Moving sentences[i] to the end in order makes the display order match i and the A.
			// to E. labels.
			for (int i = 0; i < this.quizDataExamples.Count; i++)
			{
				this.sentences[i].transform.SetAsLastSibling();
				// Correctness compares words case-insensitively, so any choice with the same word
				// as the question, whatever its idx, also counts as correct.
				this.sentences[i].bIsCorrect = this.quizDataExamples[i].word.ToLower().Equals(_answer);
				this.sentences[i].textSentence.text = this.quizDataExamples[i].meaning;
				this.sentences[i].imgBg.GetComponent<Button>().interactable = true;
				this.sentences[i].SetDefaultExample();
				if (i == 0)
				{
					this.sentences[i].textNo.text = "A.";
				}
				else if (i == 1)
				{
					this.sentences[i].textNo.text = "B.";
				}
				else if (i == 2)
				{
					this.sentences[i].textNo.text = "C.";
				}
				else if (i == 3)
				{
					this.sentences[i].textNo.text = "D.";
				}
				else if (i == 4)
				{
					this.sentences[i].textNo.text = "E.";
				}
				yield return new WaitForEndOfFrame();
				this.sentences[i].CheckExamTextLine();
				Debug.Log("textNo.text " + this.sentences[i].textNo.text);
			}
			for (int i = 0; i < this.quizDataExamples.Count; i++)
			{
				yield return new WaitForSeconds(0.25f);
				AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);
				this.sentences[i].GetComponent<CanvasGroup>().alpha = 1f;
			}
			bool _soundEnd = false;
			// Blocks until the completion callback of PlaySound sets _soundEnd.
			if (!string.IsNullOrEmpty(this._directionAudioPath))
			{
				AppManager.Instance.PlaySound(this._directionAudioPath, () =>
				{
					_soundEnd = true;
				}, null);
				while (!_soundEnd)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			// Plays the question audio three times, 0.5 s apart, with the wave animation on each
			// pass.
			for (int i = 0; i < 3; i++)
			{
				yield return new WaitForSeconds(0.5f);
				_soundEnd = false;
				this.objBtnSound.GetComponent<Image>().overrideSprite = this.spritesSoundBtn[1];
				foreach(GameObject temp in this.objSoundWaves)
				{
					temp.SetActive(true);
				}
				StartCoroutine("CoSoundPlay");
				AppManager.Instance.PlaySound(this._questionAudioPath, delegate
				{
					_soundEnd = true;
					StopCoroutine("CoSoundPlay");
					foreach (GameObject temp in this.objSoundWaves)
					{
						// A zero-length fade sets alpha to 0 at once, so the next animation starts
						// from invisible.
						temp.GetComponent<Image>().DOFade(0f, 0.0f);

						temp.SetActive(false);
					}
				}, delegate (float soundLength)
				{
				});
				while (!_soundEnd)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			// A local guard for each load; the replay listener captures it and ignores clicks
			// while its own playback runs.
			bool _bIsSound = false;
			this.bIsLockInput = false;
			this.objBtnSound.GetComponent<Button>().interactable = true;
			this.objBtnSound.GetComponent<Image>().overrideSprite = this.spritesSoundBtn[0];
			this.objBtnSound.GetComponent<Button>().onClick.RemoveAllListeners();
			this.objBtnSound.GetComponent<Button>().onClick.AddListener(() =>
			{
				if (this.bIsLockInput)
				{
					return;
				}
				if (_bIsSound)
				{
					return;
				}
				_bIsSound = true;
				this.objBtnSound.GetComponent<Button>().interactable = false;
				this.objBtnSound.GetComponent<Image>().overrideSprite = this.spritesSoundBtn[1];
				foreach (GameObject temp in this.objSoundWaves)
				{
					temp.SetActive(true);
				}
				StartCoroutine("CoSoundPlay");
				AppManager.Instance.PlaySound(this._questionAudioPath, delegate
				{
					this.objBtnSound.GetComponent<Button>().interactable = true;
					_bIsSound = false;
					this.objBtnSound.GetComponent<Image>().overrideSprite = this.spritesSoundBtn[0];
					StopCoroutine("CoSoundPlay");
					foreach (GameObject temp in this.objSoundWaves)
					{
						temp.SetActive(false);
					}
				}, null);
			});
			yield break;
		}

		/// <summary>
		/// Same flow as CoLoadQuiz for the question at curQuizDataitemIdx, but without reshuffling
		/// the questions or playing the direction audio.
		/// </summary>
		public IEnumerator CoLoadNextQuizList()
		{
			this.wrongCnt = 0;
			this.objBtnSound.GetComponent<Button>().interactable = false;
			this.bIsLockInput = true;
			this.thisGO.GetComponent<CanvasGroup>().alpha = 1f;

			this._questionAudioPath = this.quizDataQuestionList[curQuizDataitemIdx].audio;
			string _answer = this.quizDataQuestionList[curQuizDataitemIdx].word.ToLower();

			this.quizDataExamples.Clear();
			this.quizDataExamples.Add(this.quizDataQuestionList[curQuizDataitemIdx]);
			int oriIdx = this.quizDataQuestionList[curQuizDataitemIdx].idx;
			this.quizDataItemList.Shuffle<QuizItemListDao>();
			foreach (QuizItemListDao item in quizDataItemList)
			{
				if (item.idx != oriIdx)
				{
					this.quizDataExamples.Add(item);
					if (this.quizDataExamples.Count == 4)
					{
						break;
					}
				}
			}
			yield return new WaitForEndOfFrame();
			this.quizDataExamples.Shuffle<QuizItemListDao>();
			yield return new WaitForEndOfFrame();

			foreach (QuizComprehensionItem item in this.sentences)
			{
				item.GetComponent<CanvasGroup>().alpha = 0f;
			}

			for (int i = 0; i < this.quizDataExamples.Count; i++)
			{
				this.sentences[i].transform.SetAsLastSibling();
				this.sentences[i].bIsCorrect = this.quizDataExamples[i].word.ToLower().Equals(_answer);
				this.sentences[i].textSentence.text = this.quizDataExamples[i].meaning;
				this.sentences[i].imgBg.GetComponent<Button>().interactable = true;
				this.sentences[i].SetDefaultExample();
				if (i == 0)
				{
					this.sentences[i].textNo.text = "A.";
				}
				else if (i == 1)
				{
					this.sentences[i].textNo.text = "B.";
				}
				else if (i == 2)
				{
					this.sentences[i].textNo.text = "C.";
				}
				else if (i == 3)
				{
					this.sentences[i].textNo.text = "D.";
				}
				else if (i == 4)
				{
					this.sentences[i].textNo.text = "E.";
				}
				yield return new WaitForEndOfFrame();
				this.sentences[i].CheckExamTextLine();
			}
			for (int i = 0; i < this.quizDataExamples.Count; i++)
			{
				yield return new WaitForSeconds(0.25f);
				AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);
				this.sentences[i].GetComponent<CanvasGroup>().alpha = 1f;
			}
			bool _soundEnd = false;
			for (int i = 0; i < 3; i++)
			{
				yield return new WaitForSeconds(0.5f);
				_soundEnd = false;
				this.objBtnSound.GetComponent<Image>().overrideSprite = this.spritesSoundBtn[1];
				foreach (GameObject temp in this.objSoundWaves)
				{
					temp.SetActive(true);
				}
				StartCoroutine("CoSoundPlay");
				AppManager.Instance.PlaySound(this._questionAudioPath, delegate
				{
					_soundEnd = true;
					StopCoroutine("CoSoundPlay");
					foreach (GameObject temp in this.objSoundWaves)
					{
						temp.GetComponent<Image>().DOFade(0f, 0.0f);
						temp.SetActive(false);
					}
				}, delegate (float soundLength)
				{
				});
				while (!_soundEnd)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			this.bIsLockInput = false;
			bool _bIsSound = false;
			this.objBtnSound.GetComponent<Button>().interactable = true;
			this.objBtnSound.GetComponent<Image>().overrideSprite = this.spritesSoundBtn[0];
			this.objBtnSound.GetComponent<Button>().onClick.RemoveAllListeners();
			this.objBtnSound.GetComponent<Button>().onClick.AddListener(() =>
			{
				if (this.bIsLockInput)
				{
					return;
				}
				if (_bIsSound)
				{
					return;
				}
				_bIsSound = true;
				this.objBtnSound.GetComponent<Button>().interactable = false;
				this.objBtnSound.GetComponent<Image>().overrideSprite = this.spritesSoundBtn[1];
				foreach (GameObject temp in this.objSoundWaves)
				{
					temp.SetActive(true);
				}
				StartCoroutine("CoSoundPlay");
				AppManager.Instance.PlaySound(this._questionAudioPath, delegate
				{
					this.objBtnSound.GetComponent<Button>().interactable = true;
					_bIsSound = false;
					this.objBtnSound.GetComponent<Image>().overrideSprite = this.spritesSoundBtn[0];
					StopCoroutine("CoSoundPlay");
					foreach (GameObject temp in this.objSoundWaves)
					{
						temp.SetActive(false);
					}
				}, null);
			});
			yield break;
		}

		/// <summary>
		/// Loops until stopped. It is started by name, which StopCoroutine(string) needs in order
		/// to stop it. Each wave fades in over 0.2 s at 0.2 s intervals, then all are hidden
		/// together after another 0.2 s; with three waves one cycle takes 0.8 s.
		/// </summary>
		public IEnumerator CoSoundPlay()
		{
			foreach (GameObject temp in this.objSoundWaves)
			{
				temp.GetComponent<Image>().DOFade(0f, 0.0f);
			}
			while (true)
			{
				foreach (GameObject item in this.objSoundWaves)
				{
					yield return new WaitForSeconds(0.2f);
					item.GetComponent<Image>().DOFade(1f, 0.2f);
				}
				yield return new WaitForSeconds(0.2f);
				foreach (GameObject item in this.objSoundWaves)
				{
					item.GetComponent<Image>().DOFade(0f, 0.0f);
				}
			}
		}

		/// <summary>
		/// Maps the letters a to d to indexes 0 to 3; any other value leaves idxAnswer unchanged.
		/// </summary>
		private void GetAnswerExampleIndex(string _answer)
		{
			if (_answer.Equals("a"))
			{
				this.idxAnswer = 0;
				return;
			}
			if (_answer.Equals("b"))
			{
				this.idxAnswer = 1;
				return;
			}
			if (_answer.Equals("c"))
			{
				this.idxAnswer = 2;
				return;
			}
			if (_answer.Equals("d"))
			{
				this.idxAnswer = 3;
				return;
			}
		}

		/// <summary>
		/// Sends the current question's idx and word, wrongCnt and itemIdx. studySec is the whole
		/// seconds since _startTime, so 95.8 s becomes 95. The error handler is empty, so _callback
		/// runs only when the response passes ResultDao.IsSucess.
		/// </summary>
		private void RequestBookQuizAnswer(CallbackEmptyParam _callback)
		{
			RequestDao req = new RequestDao();
			req.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
			req.quiz = new RequestBookQuizDao()
			{
				quizIndex = Lorleria.AppManager.Instance.selectedBookItemDao.quiz.quizIndex,
				questionIndex = this.itemIdx,
				itemIndex = this.quizDataQuestionList[this.curQuizDataitemIdx].idx,
				wrongCount = this.wrongCnt,
				value = this.quizDataQuestionList[this.curQuizDataitemIdx].word
			};
			this._endTime = DateTime.Now;
			TimeSpan _dif = this._endTime - this._startTime;
			req.quiz.studySec = (int)_dif.TotalSeconds;
			RequestManager.Instance.doPost(Constants.urlBookStemQuizAnswer, req, delegate (BestHTTP.HTTPResponse res, ResponseDao responseDao)
			{
				ResultDao _resDao = responseDao.result;
				Debug.Log("<color=green>result resultMsg </color> : " + _resDao.message);
				Debug.Log("<color=green>result resultCode</color> : " + _resDao.resultCode);
				if (ResultDao.IsSucess(_resDao) && _callback != null)
				{
					_callback();
				}
			}, delegate (BestHTTP.HTTPRequest request, BestHTTP.HTTPResponse res)
			{
			});
		}
	}
}
