using DG.Tweening;
using Lorleria;
using Lorleria.Http;
using EnumTypes;
using Newtonsoft.Json;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram
{
    public class DiagramObject : MonoBehaviour
    {
        [Header("[ Diagram Common ]")]
        public bool bIsDiagramShowMode;
        public TMPro.TextMeshProUGUI textDirection;
        public string directionAudioPath = "";
        public DiagramClientData diagramClientData;
        [NonSerialized] public DiagramServerData diagramServerData;

        [NonSerialized] public List<DiagramQuestionDao> questionList;

        [SerializeField] private CanvasGroup _canvasGroup;

        public Action onCorrectQuiz, onStartAction;
        public bool bIsCorrectMode, bIsUnusedBoxMode;
        public bool bIsCompleteLoading;
        public bool bIsClearQuestion;
        public bool bIsLockInput;
        public bool bIsCompletedDiagramSoundPlay;
        DateTime _startTime, _endTime;

        [Header("[ Diagram Loading ]")]
        public bool bIsLoading;
        public Transform tfDiagramContainer;
        public string id;
        string pathDiagramResource;


        [Header("[ Setting Locale & Audio ]")]
        public DiagramLanguageMode languageMode;
        public DiagramAudioPlayMode audioPlayMode;

        [NonSerialized] public List<DiagramQuestionDao> localeList;


        [Header("[ Diagram Data ]")]
        public DiagramSentenceBoxGrps sentenceBoxGrps;
        public Transform tfSentenceContainer;
        public GameObject frameSentence;
        public ScrollRect scrollRectSentence;
        public bool bIsLoadingSentenceBox;
        float _saveScrollBarPos = 1;
        int _curCnt, _cntBox;

        [Header("[ TextBox ]")]
        [SerializeField] DiagramTextBox selectedTextBox;

        [Header("[ WordBank ]")]
        public WordBank wordBank;
        float maxWidthVerticalTextBox = 160;
        bool bIsReturnWord;


        private string saveKeywordLanguage = "idxSeletedLanguage";
        private string saveKeywordAudio = "idxSeletedAudio";


        void RequestBookDiagramAnswer(DiagramTextBox _item, CallbackEmptyParam _callback)
        {
            RequestDao req = new RequestDao();
            req.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            req.diagram = new RequestBookDiagramDao();
            req.diagram.studyIndex = AppManager.Instance.selectedBookItemDao.diagram.studyIndex;

            req.diagram.wrongCount = _item.wrongCnt;
            req.diagram.word = _item.correctWord;
            Debug.Log("RequestBookDiagramAnswer word  : " + req.diagram.word);
            Debug.Log("RequestBookDiagramAnswer wrongCount  : " + req.diagram.wrongCount);

            RequestManager.Instance.doPost(Constants.urlBookStemDiagramAnswer, req, delegate (BestHTTP.HTTPResponse res, ResponseDao responseDao)
            {
                ResultDao resultDao = responseDao.result;

                Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
                Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);

                if (ResultDao.IsSucess(resultDao))
                {
                    if (_callback != null)
                    {
                        _callback();
                    }
                }
            }, delegate (BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res)
            {
            });
        }

        void RequestBookDiagramEnd(CallbackEmptyParam _callback)
        {
            RequestDao req = new RequestDao();
            req.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            req.diagram = new RequestBookDiagramDao();
            req.diagram.studyIndex = AppManager.Instance.selectedBookItemDao.diagram.studyIndex;

            _endTime = DateTime.Now;
            TimeSpan timeSpan = _endTime - _startTime;
            req.diagram.studySec = (int)timeSpan.TotalSeconds;

            RequestManager.Instance.doPost(Constants.urlBookStemDiagramEnd, req, delegate (BestHTTP.HTTPResponse res, ResponseDao responseDao)
            {
                ResultDao resultDao = responseDao.result;

                Debug.Log("<color=green>result resultMsg </color> : " + resultDao.message);
                Debug.Log("<color=green>result resultCode</color> : " + resultDao.resultCode);

                if (ResultDao.IsSucess(resultDao))
                {
                    if (_callback != null)
                    {
                        _callback();
                    }
                }
            }, delegate (BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse res)
            {
            });
        }

        public void CompleteQuestion(bool _bIsSendPacket = true, System.Action _OnComplete = null)
        {
            bIsLockInput = true;
            bIsClearQuestion = true;
            StopAllCoroutines();
            Debug.Log("CompleteQuestion ");
            SetLocaleMode(languageMode, audioPlayMode, bIsDiagramShowMode);
            ApplyLocaleMode();
            if (tfSentenceContainer.childCount != 0)
            {
                CompleteQuestionSentenceBoxes();
            }

            Debug.Log("CompleteQuestion _bIsSendPacket " + _bIsSendPacket);
            StartCoroutine(CoCompleteQuestion(_bIsSendPacket, audioPlayMode != EnumTypes.DiagramAudioPlayMode.Manual ? _OnComplete : null));
            if (_bIsSendPacket)
            {
                RequestBookDiagramEnd(delegate
                {
                    if (onCorrectQuiz != null)
                    {
                        onCorrectQuiz();
                    }

                    if (audioPlayMode != EnumTypes.DiagramAudioPlayMode.Manual)
                    {
                        return;
                    }

                    if (_OnComplete != null)
                    {
                        _OnComplete();
                    }
                });
            }
            else
            {
                if (onCorrectQuiz != null)
                {
                    onCorrectQuiz();
                }

                if (audioPlayMode != EnumTypes.DiagramAudioPlayMode.Manual)
                {
                    return;
                }

                if (_OnComplete != null)
                {
                    _OnComplete();
                }
            }
        }

        IEnumerator CoCompleteQuestion(bool _bIsSendPacket, System.Action _OnComplete)
        {
            bIsLockInput = true;
            bIsClearQuestion = true;

            while (AppManager.Instance.activeEffectNoOneShot.isPlaying)
            {
                yield return null;
            }

            if (wordBank != null)
            {
                wordBank.gameObject.SetActive(false);
            }
            AppManager.Instance.StopEffectNoOneShot();
            AppManager.Instance.StopSound();

            int curAudioCount = 0;

            Debug.Log($"CoCompleteQuestion questionList Count {questionList.Count} audioPlayMode {audioPlayMode}");
            if (audioPlayMode == EnumTypes.DiagramAudioPlayMode.Manual)
            {
                ShowHighlightTextBoxes();
                ShowHighlightSentenceBoxes();

                if (languageMode == DiagramLanguageMode.EnKr)
                {
                    foreach (DiagramTextBox box in diagramClientData.textBoxes)
                    {
                        if (box.objSubLocaleBox == null)
                        {
                            continue;
                        }

                        box.objSubLocaleBox.SetActive(true);

                        box.textSubLocaleWord.text = !string.IsNullOrEmpty(box.localeWord) ? box.localeWord : "[ Empty ]";
                    }

                    yield return new WaitForSeconds(2f);

                    foreach (DiagramTextBox box in diagramClientData.textBoxes)
                    {
                        if (box.objSubLocaleBox == null)
                        {
                            continue;
                        }

                        box.objSubLocaleBox.SetActive(false);
                    }
                }

                bIsCompletedDiagramSoundPlay = true;
                bIsLockInput = false;
                yield break;
            }

            if (frameSentence.activeSelf && sentenceBoxGrps != null)
            {
                foreach (DiagramSentenceBox sentenceBox in sentenceBoxGrps.sentenceBoxes)
                {
                    if (string.IsNullOrEmpty(sentenceBox.sentenceServerData.sentenceAudioPath))
                    {
                        continue;
                    }

                    curAudioCount++;
                    if (curAudioCount * 2 > sentenceBoxGrps.sentenceBoxes.Count)
                    {
                        scrollRectSentence.verticalNormalizedPosition = 0;
                    }
                    else if (curAudioCount == 1)
                    {
                        scrollRectSentence.verticalNormalizedPosition = 1;
                    }

                    bool _soundEnd = false;
                    if (sentenceBox.sentenceServerData.sentenceAudioPath.Contains("http://content.examplenull"))
                    {
                        sentenceBox.sentenceServerData.sentenceAudioPath = "http://content.example/resource/diagram_sentence/diagram_sentence_test_audio.mp3";
                    }
                    AppManager.Instance.PlaySound(sentenceBox.sentenceServerData.sentenceAudioPath, delegate
                    {
                        _soundEnd = true;
                        sentenceBox.bIsSoundPlay = false;
                    }, delegate (float soundLength)
                    {
                        sentenceBox.SoundBox(soundLength);
                        sentenceBox.bIsSoundPlay = false;
                    });

                    sentenceBox.bIsSoundPlay = true;
                    while (!_soundEnd)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    yield return new WaitForSeconds(0.5f);
                }
            }

            foreach (DiagramTextBox box in diagramClientData.textBoxes)
            {
                box.bIsCompleteSound = false;
            }

            for (int i = 0; i < questionList.Count; i++)
            {
                // Check DiagramSentenceGrp textBoxes
                if (sentenceBoxGrps != null && sentenceBoxGrps.textBoxes.Any(box => box.id == questionList[i].textId))
                {
                    continue;
                }

                int _boxIdx = diagramClientData.textBoxes.FindIndex(box => !box.bIsCompleteSound && box.id.Equals(questionList[i].textId));
                if (_boxIdx != -1)
                {
                    DiagramTextBox textBox = diagramClientData.textBoxes[_boxIdx];
                    bool _soundEnd = false;
                    textBox.textSoundWord.text = !textBox.bIsLocaleMode ? textBox.correctWord : textBox.localeWord;
                    AppManager.Instance.PlaySound(textBox.audioPath, delegate
                    {
                        _soundEnd = true;
                        textBox.bIsCompleteSound = true;
                    }, delegate (float soundLength)
                    {
                        textBox.SoundBox(soundLength);
                    });

                    while (!_soundEnd)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    yield return new WaitForSeconds(0.5f);
                    continue;
                }

                DiagramTextBox textBox2 = null;
                _boxIdx = diagramClientData.textBoxes.FindIndex(box => !box.bIsCompleteSound && box.correctWord.Equals(questionList[i].word));
                Debug.Log($"textBoxes _boxIdx {_boxIdx} ");
                if (_boxIdx != -1)
                {
                    textBox2 = diagramClientData.textBoxes[_boxIdx];
                    bool _soundEnd = false;
                    textBox2.textSoundWord.text = !textBox2.bIsLocaleMode ? textBox2.correctWord : textBox2.localeWord;
                    AppManager.Instance.PlaySound(textBox2.audioPath, delegate
                    {
                        _soundEnd = true;
                        textBox2.bIsCompleteSound = true;
                    }, delegate (float soundLength)
                    {
                        textBox2.SoundBox(soundLength);
                    });

                    while (!_soundEnd)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    yield return new WaitForSeconds(0.5f);
                }
            }

            if (questionList.Count == 0)
            {
                for (int i = 0; i < diagramClientData.textBoxes.Count; i++)
                {
                    bool _soundEnd = false;
                    diagramClientData.textBoxes[i].textSoundWord.text = !diagramClientData.textBoxes[i].bIsLocaleMode ? diagramClientData.textBoxes[i].correctWord : diagramClientData.textBoxes[i].localeWord;
                    AppManager.Instance.PlaySound(diagramClientData.textBoxes[i].audioPath, delegate
                    {
                        _soundEnd = true;
                    }, delegate (float soundLength)
                    {
                        diagramClientData.textBoxes[i].SoundBox(soundLength);
                    });

                    while (!_soundEnd)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    yield return new WaitForSeconds(0.5f);
                }
            }
            bIsCompletedDiagramSoundPlay = true;
            Debug.Log($"DiagramObject bIsCompletedDiagramSoundPlay {bIsCompletedDiagramSoundPlay} ");
            if (_OnComplete != null)
            {
                _OnComplete();
            }
            bIsLockInput = false;
        }



        public void LoadDiagram(string _fileName, System.Action _OnComplete)
        {
            Debug.Log("Diagram Object LoadDiagram ");
            bIsCompletedDiagramSoundPlay = false;
            bIsClearQuestion = false;
            bIsLockInput = true;
            _canvasGroup.alpha = 0;

            maxWidthVerticalTextBox = 160;
            if (wordBank != null)
            {
                wordBank.gameObject.SetActive(true);
            }

            string _diagramId = "";
            if (!string.IsNullOrEmpty(AppManager.Instance.keyBookData))
            {
                _diagramId = AppManager.Instance.keyBookData;
                pathDiagramResource = Constants.ResourcePath + "diagram/" + _diagramId + "/";
            }
            else if (_fileName.ToLower().Contains("diagramsentencetype"))
            {
                _diagramId = _fileName.ToLower().Replace("diagramsentencetype", "").Trim();
                pathDiagramResource = Constants.ResourcePath + "diagram/" + _diagramId + "/";
            }
            else if (_fileName.ToLower().Contains("diagram"))
            {
                _diagramId = _fileName.ToLower().Replace("diagram", "").Trim();
                pathDiagramResource = Constants.ResourcePath + "diagram/" + _diagramId + "/";
            }
            else
            {
                _diagramId = _fileName.ToLower().Trim();
                pathDiagramResource = Constants.ResourcePath + "diagram/" + _diagramId + "/";
            }

            Debug.Log("LoadDiagram " + _diagramId);
            if (string.IsNullOrEmpty(_diagramId))
            {
                Debug.Log("_diagramId null ");
                return;
            }

            pathDiagramResource = Constants.ResourcePath + "diagram/" + _diagramId + "/";
            bool bNeedDownload = false;

            if (!Directory.Exists(pathDiagramResource))
            {
                bNeedDownload = true;
                Debug.Log("Directory.Exists false bNeedDownload" + bNeedDownload);
            }
            Debug.Log(" m_sResourcePath" + pathDiagramResource);
            Debug.Log(" bNeedDownload" + bNeedDownload);

            string _jsonStrPath = pathDiagramResource + "Diagram.json";
            if (File.Exists(_jsonStrPath))
            {
                string _LoadString = File.ReadAllText(_jsonStrPath);
                diagramClientData = JsonUtility.FromJson<DiagramClientData>(_LoadString);

                #region 기존 childObject 삭제 & parentData 설정
                if (tfDiagramContainer.childCount != 0)
                {
                    for (int i = tfDiagramContainer.childCount - 1; i >= 0; i--)
                    {
                        Destroy(tfDiagramContainer.GetChild(i).gameObject);
                    }
                }
                diagramClientData.parentData.GetData(tfDiagramContainer.GetComponent<RectTransform>());
                diagramClientData.parentData.thisTf = tfDiagramContainer;

                #endregion

                diagramClientData.textBoxes.Clear();
                diagramClientData.connectLines.Clear();
                id = diagramClientData.parentData.strDiagramId;
                LoadChildRecursive(diagramClientData.parentData);

                onStartAction = delegate ()
                {
                    Debug.Log("onStartDiagramAction ");
                    StartCoroutine(CoHoverAllItems());
                };

                StartCoroutine(CoLoadDiagram(_OnComplete));
            }
            else
            {
                Debug.Log("File.Exists false _jsonStrPath " + _jsonStrPath);
            }
        }

        IEnumerator CoLoadDiagram(System.Action _OnComplete)
        {
            bIsCompleteLoading = false;
            Debug.Log("CoLoadDiagram " + diagramClientData.textBoxes.Count);
            while (bIsLoading)
            {
                yield return new WaitForEndOfFrame();
            }

            foreach (DiagramConnectLine connectLine in diagramClientData.connectLines)
            {
                while (!connectLine.bIsLoadingComplete)
                {
                    yield return new WaitForEndOfFrame();
                }

                connectLine.RefleshData();
            }

            bool _bLoadSentenceBoxes = frameSentence.activeSelf;
            if (frameSentence.activeSelf)
            {
                bIsLoadingSentenceBox = true;
                while (bIsLoadingSentenceBox)
                {
                    yield return new WaitForEndOfFrame();
                }
                frameSentence.GetComponent<CanvasGroup>().alpha = 0;

                if (!bIsDiagramShowMode)
                {
                    while (diagramClientData.textBoxes.Count == 0)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                Debug.Log($"bIsLoadingSentenceBox {bIsLoadingSentenceBox} count {diagramClientData.textBoxes.Count}");
            }

            #region Check Word

            List<DiagramQuestionDao> _words = new List<DiagramQuestionDao>();
            foreach (DiagramQuestionDao hiddenWord in questionList)
            {
                _words.Add(hiddenWord);
            }

            bool _bIsCheckServerWord = _words.Count != 0;
            Debug.Log($"_bIsCheckServerWord {_bIsCheckServerWord}");

            if (bIsUnusedBoxMode)
            {
                foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
                {
                    DiagramQuestionDao _questionDao = new DiagramQuestionDao();
                    _questionDao.textId = textBox.id;
                    _questionDao.word = textBox.correctWord;
                    Debug.Log($"_serverWords Add id:" + _questionDao.textId + " , word:" + _questionDao.word);
                    _words.Add(_questionDao);
                }
            }
            else if (bIsCorrectMode)
            {
                if (frameSentence.activeSelf)
                {
                    Debug.Log($"<color=green>bIsLoadingSentenceBox {bIsLoadingSentenceBox} </color>");
                    while (bIsLoadingSentenceBox)
                    {
                        yield return null;
                    }

                    Debug.Log($"<color=green>bIsLoadingSentenceBox {bIsLoadingSentenceBox} </color>");
                }

                foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
                {
                    bool bIsContain = false;
                    if (sentenceBoxGrps != null)
                    {
                        bIsContain = sentenceBoxGrps.textBoxes.Any(box => box.id == textBox.id);
                    }
                    if (!bIsContain)
                    {
                        textBox.GetComponent<CanvasGroup>().alpha = 1;
                        textBox.ForceCorrectWordData(bIsDiagramShowMode);
                    }
                }
            }
            else if (!_bIsCheckServerWord)
            {
                foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
                {
                    if (UnityEngine.Random.value < 0.5)
                    {
                        DiagramQuestionDao _questionDao = new DiagramQuestionDao();
                        _questionDao.textId = textBox.id;
                        _questionDao.word = textBox.correctWord;
                        Debug.Log($"_serverWords Add id:" + _questionDao.textId + " , word:" + _questionDao.word);
                        _words.Add(_questionDao);
                    }
                }
                _bIsCheckServerWord = _words.Count != 0;
            }

            #endregion

            Debug.Log("textBoxes.Count " + diagramClientData.textBoxes.Count);

            List<DiagramQuestionDao> _getServerWords = new List<DiagramQuestionDao>();
            bool _bIsInLayoutHTextboxGrp = diagramClientData.layoutTextBoxGrps.Count != 0;
            int boxIdx = 0;
            foreach (var item in diagramClientData.textBoxes)
            {
                if (bIsCorrectMode)
                {
                    if (_bLoadSentenceBoxes && sentenceBoxGrps.textBoxes.Any(box => box.id == item.id))
                    {
                        continue;
                    }
                }

                Debug.Log("words  " + item.correctWord);
                if (item.bIsVerticalBox)
                {
                    if (item.fontsizeOrigin < 34)
                    {
                        item.GetComponent<LayoutElement>().minHeight = 60;
                        item.fMinHeight = 60;
                        Debug.Log("(fontsizeOrigin < 34 fMinHeight " + item.fMinHeight);
                    }

                    item.fMaxWidthInDiagram = maxWidthVerticalTextBox;
                }

                #region 클릭 이벤트
                int _boxIdx = boxIdx;
                Debug.Log("diagramClientData textBoxes _boxIdx " + _boxIdx);
                Debug.Log("diagramClientData textBoxes  " + item.correctWord);
                item.GetComponent<Button>().onClick.AddListener(() => ClickTextBoxItem(_boxIdx));
                #endregion

                if (_bIsInLayoutHTextboxGrp)
                {
                    Debug.Log("_bIsLayoutHTextboxGrp " + _bIsInLayoutHTextboxGrp);
                    item.FindLayoutGrp_Recursive(item.transform.parent);
                }

                item.GetComponent<Image>().enabled = true;
                item.bIsNotUseTextBox = false;
                if (_bIsCheckServerWord)
                {
                    int idx = _words.FindIndex(x => x.textId.Equals(item.id));
                    if (idx == -1)
                    {
                        item.SetNotUseTextBox();
                        yield return new WaitForEndOfFrame();
                    }
                    else
                    {
                        item.correctWord = _words[idx].word.Trim();
                        item.audioPath = _words[idx].audio;
                    }
                }

                DiagramQuestionDao _serverWord = new DiagramQuestionDao();
                _serverWord.textId = item.id;
                _serverWord.word = item.correctWord;
                _serverWord.audio = item.audioPath;
                _getServerWords.Add(_serverWord);
                boxIdx++;
                yield return new WaitForEndOfFrame();
            }

            foreach (DiagramLayoutTextBoxGrp txtBoxGrp in diagramClientData.layoutTextBoxGrps)
            {
                txtBoxGrp.SetTextboxes();
            }

            frameSentence.GetComponent<CanvasGroup>().alpha = 1;

            if (_bIsCheckServerWord)
            {
                if (frameSentence.activeSelf)
                {
                    while (sentenceBoxGrps == null)
                    {
                        yield return null;
                    }

                    sentenceBoxGrps.RefleshSentenceBoxes();

                    if (wordBank != null)
                    {
                        _words.Shuffle();
                        wordBank.gameObject.SetActive(true);
                        wordBank.SetWordData(_words);
                    }

                    foreach (DiagramConnectLine connectLine in diagramClientData.connectLines)
                    {
                        connectLine.RefleshData();
                    }
                }
                else
                {
                    if (wordBank != null)
                    {
                        _words.Shuffle();
                        wordBank.gameObject.SetActive(true);
                        wordBank.SetWordData(_words);
                    }

                    foreach (DiagramConnectLine connectLine in diagramClientData.connectLines)
                    {
                        connectLine.RefleshData();
                    }
                }
            }
            else
            {
                if (wordBank != null)
                {
                    _getServerWords.Shuffle();
                    wordBank.gameObject.SetActive(true);
                    wordBank.SetWordData(_getServerWords);
                }
            }

            if (wordBank != null)
            {
                wordBank.canvasGroup.alpha = 0;
                foreach (var item in wordBank.words)
                {
                    if (item.gameObject.activeSelf)
                    {
                        while (!item.bIsLoadingComplete)
                        {
                            yield return new WaitForEndOfFrame();
                        }

                        item.rectTf.GetComponent<CanvasGroup>().DOKill();
                        item.rectTf.GetComponent<CanvasGroup>().alpha = 0;
                    }
                }
                wordBank.canvasGroup.DOFade(1, 0.2f);
            }

            foreach (var item in diagramClientData.textBoxes)
            {
                item.GetComponent<CanvasGroup>().alpha = item.bIsNotUseTextBox ? 1 : 0;
            }
            _canvasGroup.alpha = 1;
            AppManager.Instance.EnableSpinnerUI(false);
            yield return new WaitForSeconds(0.2f);

            _startTime = DateTime.Now;
            if (frameSentence.activeSelf)
            {
                Debug.Log($"<color=green>bIsLoadingSentenceBox {bIsLoadingSentenceBox} </color>");
                while (bIsLoadingSentenceBox)
                {
                    yield return null;
                }
                Debug.Log($"<color=green>bIsLoadingSentenceBox {bIsLoadingSentenceBox} </color>");
            }

            if (bIsCorrectMode && bIsUnusedBoxMode)
            {
                foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
                {
                    textBox.GetComponent<CanvasGroup>().alpha = 1;
                    textBox.SetNotUseTextBox();
                }
            }
            else if (bIsCorrectMode)
            {
                foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
                {
                    if (_bLoadSentenceBoxes && sentenceBoxGrps.textBoxes.Any(box => box.id == textBox.id))
                    {
                        continue;
                    }

                    textBox.transform.parent.gameObject.SetActive(true);
                    textBox.GetComponent<CanvasGroup>().alpha = 1;
                    textBox.ForceCorrectWordData(bIsDiagramShowMode);
                }
            }

            Debug.Log("CoLoadDiagram _OnComplete ");
            if (_OnComplete != null)
            {
                _OnComplete();
            }

            bIsCompleteLoading = true;
        }

        void LoadChildRecursive(DiagramObjectData _data)
        {
            if (_data == null)
            {
                return;
            }

            foreach (DiagramObjectData childData in _data.listOfChildrenData)
            {
                if (childData == null || childData.name.ToLower().Contains("naming complete"))
                {
                    continue;
                }

                if (childData.bIsImage)
                {
                    if (childData.imgPath.Contains("dynamic-line"))
                    {
                        GameObject _rectObj = Instantiate(Resources.Load("Prefabs/prefab-rectTf") as GameObject, _data.thisTf, true);
                        childData.GetData(_rectObj.GetComponent<RectTransform>());
                    }
                    else
                    {
                        GameObject _imgObj = Instantiate(Resources.Load("Prefabs/prefab-image") as GameObject, _data.thisTf, true);
                        childData.GetData(_imgObj.GetComponent<RectTransform>());
                        LoadImage(childData.imgPath, _imgObj.GetComponent<Image>());
                    }
                }
                else if (childData.bIsTextBox || childData.bIsSmallTextBox || childData.bIsVerticalTextBox || childData.bIsNumberTextBox)
                {
                    string _prefabName = childData.bIsTextBox ? "prefab-textbox"
                        : childData.bIsSmallTextBox ? "prefab-small-textbox"
                        : childData.bIsVerticalTextBox ? "prefab-vertical-textbox"
                        : childData.bIsNumberTextBox ? "prefab-number"
                        : "prefab-textbox";
                    GameObject _textBoxObj = Instantiate(Resources.Load("Prefabs/" + _prefabName) as GameObject, _data.thisTf, true);
                    childData.GetData(_textBoxObj.GetComponent<RectTransform>());

                    DiagramTextBox _textBox = childData.thisTf.GetComponent<DiagramTextBox>();
                    _textBox.id = childData.strTextBoxId;
                    _textBox.SetData(childData.strText);
                    _textBox.SetActiveBox(false);

                    if (!string.IsNullOrEmpty(childData.hexColorDefaultBox))
                    {
                        childData.hexColorDefaultBox = childData.hexColorDefaultBox.Replace("_", "#");
                        Debug.Log("hexColorDefaultBox  " + childData.hexColorDefaultBox + " ");
                        _textBox.colorNotUseTextBoxBg = Extention.hexToColor(childData.hexColorDefaultBox);
                        Debug.Log($" colorNotUseTextBoxBg {_textBox.colorNotUseTextBoxBg}");
                    }

                    if (childData.bIsVerticalTextBox)
                    {
                        if (maxWidthVerticalTextBox < _textBox.fMaxWidth)
                        {
                            maxWidthVerticalTextBox = _textBox.fMaxWidth;
                        }
                        Debug.Log($"maxWidthVerticalTextBox {maxWidthVerticalTextBox} fMaxWidth {_textBox.fMaxWidth} _textBox {_textBox.name}");

                        if (childData.name.Contains("-small-"))
                        {
                            _textBox.fontsizeOrigin = 30;
                            _textBox.GetComponent<LayoutElement>().minHeight = 60;
                        }
                    }

                    if (childData.name.Contains("-right-"))
                    {
                        _textBox.bIsLineRight = true;
                    }
                    else if (childData.name.Contains("-left-"))
                    {
                        _textBox.bIsLineLeft = true;
                    }
                    else if (childData.name.Contains("-top-"))
                    {
                        _textBox.bIsLineTop = true;
                    }
                    else if (childData.name.Contains("-bottom-"))
                    {
                        _textBox.bIsLineBottom = true;
                    }
                    else
                    {
                        foreach (DiagramObjectData lineData in _data.listOfChildrenData)
                        {
                            if (!lineData.bIsConnectLine)
                            {
                                continue;
                            }

                            if (lineData.name.Contains("left"))
                            {
                                _textBox.bIsLineLeft = true;
                                _textBox.bIsLineRight = false;
                            }
                            else if (lineData.name.Contains("right"))
                            {
                                _textBox.bIsLineLeft = false;
                                _textBox.bIsLineRight = true;
                            }
                            else if (lineData.name.Contains("top"))
                            {
                                _textBox.bIsLineTop = true;
                                _textBox.bIsLineBottom = false;
                            }
                            else if (lineData.name.Contains("bottom"))
                            {
                                _textBox.bIsLineTop = false;
                                _textBox.bIsLineBottom = true;
                            }
                        }
                    }

                    #region Pivot 설정
                    if (!_textBox.bIsLineLeft || !_textBox.bIsLineRight)
                    {
                        RectTransform _rectTf = _textBoxObj.GetComponent<RectTransform>();
                        if (_textBox.bIsLineLeft)
                        {
                            Debug.Log("SetPivotBox anchoredPosition " + _rectTf.anchoredPosition);
                            _rectTf.pivot = new Vector2(0, 0.5f);
                            _rectTf.anchoredPosition -= new Vector2(_rectTf.sizeDelta.x * 0.5f, 0);
                            Debug.Log("SetPivotBox after anchoredPosition " + _rectTf.anchoredPosition);
                        }
                        else if (_textBox.bIsLineRight)
                        {
                            Debug.Log("SetPivotBox anchoredPosition " + _rectTf.anchoredPosition);
                            _rectTf.pivot = new Vector2(1, 0.5f);
                            _rectTf.anchoredPosition += new Vector2(_rectTf.sizeDelta.x * 0.5f, 0);
                            Debug.Log("SetPivotBox after anchoredPosition " + _rectTf.anchoredPosition);
                        }
                        else if (_textBox.bIsLineTop)
                        {
                            Debug.Log("SetPivotBox anchoredPosition " + _rectTf.anchoredPosition);
                            Debug.Log("SetPivotBox sizeDelta .y " + _rectTf.sizeDelta.y);
                            _rectTf.pivot = new Vector2(0.5f, 1);
                            _rectTf.anchoredPosition += new Vector2(0, _rectTf.sizeDelta.y * 0.5f);
                            Debug.Log("SetPivotBox after anchoredPosition " + _rectTf.anchoredPosition);
                        }
                        else if (_textBox.bIsLineBottom)
                        {
                            Debug.Log("SetPivotBox anchoredPosition " + _rectTf.anchoredPosition);
                            Debug.Log("SetPivotBox sizeDelta .y " + _rectTf.sizeDelta.y);
                            _rectTf.pivot = new Vector2(0.5f, 0);
                            _rectTf.anchoredPosition -= new Vector2(0, _rectTf.sizeDelta.y * 0.5f);
                            Debug.Log("SetPivotBox after anchoredPosition " + _rectTf.anchoredPosition);
                        }
                    }
                    #endregion

                    if (!childData.bIsNumberTextBox)
                    {
                        if (childData.fontSize != 0)
                        {
                            _textBox.fontsizeOrigin = (int)childData.fontSize;
                            _textBox.textWord.fontSize = childData.fontSize;
                        }
                        diagramClientData.textBoxes.Add(_textBox);
                    }
                    else
                    {
                        Image _numberBg = _textBox.textWord.transform.parent.GetComponent<Image>();
                        if (childData.name.Contains("-color-_"))
                        {
                            _numberBg.color = Extention.hexToColor(childData.name.Replace("prefab-number-color-_", "#"));
                        }
                        else if (childData.name.Contains("-color-"))
                        {
                            _numberBg.color = Extention.hexToColor(childData.name.Replace("prefab-number-color-", ""));
                        }
                        else
                        {
                            _numberBg.color = Color.black;
                        }

                        if (childData.numberBoxSize != 0)
                        {
                            _textBox.GetComponent<LayoutElement>().minWidth = childData.numberBoxSize;
                            _textBox.GetComponent<LayoutElement>().minHeight = childData.numberBoxSize;
                        }
                        _textBoxObj.transform.SetAsLastSibling();
                    }
                }
                else if (childData.bIsConnectLine)
                {
                    GameObject _lineObj = Instantiate(Resources.Load("Prefabs/prefab-connectLine") as GameObject, _data.thisTf, true);
                    childData.GetData(_lineObj.GetComponent<RectTransform>());
                    diagramClientData.connectLines.Add(_lineObj.GetComponent<DiagramConnectLine>());
                }
                else if (childData.bIsLayoutHTextboxGrp)
                {
                    GameObject _grpObj = Instantiate(Resources.Load("Prefabs/prefab-layout-h-textboxGrp") as GameObject, _data.thisTf, true);
                    childData.GetData(_grpObj.GetComponent<RectTransform>());
                    diagramClientData.layoutTextBoxGrps.Add(_grpObj.GetComponent<DiagramLayoutTextBoxGrp>());
                }
                else if (childData.bIsText)
                {
                    GameObject _textObj = Instantiate(Resources.Load("Prefabs/prefab-text") as GameObject, _data.thisTf, true);
                    _textObj.transform.localPosition = Vector3.zero;
                    _textObj.transform.localScale = Vector3.one;
                    childData.GetData(_textObj.GetComponent<RectTransform>());

                    TMPro.TextMeshProUGUI _text = _textObj.GetComponent<TMPro.TextMeshProUGUI>();
                    _text.text = childData.strText;
                    if (childData.fontSize != 0)
                    {
                        _text.fontSize = childData.fontSize;
                    }

                    if (!string.IsNullOrEmpty(childData.hexColorText))
                    {
                        _text.color = Extention.hexToColor(childData.hexColorText);
                    }

                    if (_textObj.transform.parent.name.Contains("-left"))
                    {
                        _text.alignment = TMPro.TextAlignmentOptions.Left;
                    }
                    else if (_textObj.transform.parent.name.Contains("-right"))
                    {
                        _text.alignment = TMPro.TextAlignmentOptions.Right;
                    }
                }
                else if (childData.bIsSentenceGrp)
                {
                    GameObject _sentenceGrpObj = Instantiate(Resources.Load("Prefabs/prefab-sentenceboxGrps") as GameObject, _data.thisTf, true);
                    _sentenceGrpObj.transform.localPosition = Vector3.zero;
                    _sentenceGrpObj.transform.localScale = Vector3.one;
                    childData.GetData(_sentenceGrpObj.GetComponent<RectTransform>());

                    diagramClientData.sentenceBoxGrps = _sentenceGrpObj.GetComponent<DiagramSentenceBoxGrps>();
                    if (diagramClientData.sentenceBoxGrps != null)
                    {
                        bIsLoading = true;
                        diagramClientData.sentenceBoxGrps.onLoadingCompleteCallback += delegate
                        {
                            bIsLoading = false;
                            foreach (DiagramTextBox box in diagramClientData.sentenceBoxGrps.textBoxes)
                            {
                                diagramClientData.textBoxes.Add(box);
                            }
                        };

                        foreach (DiagramObjectData sentenceData in childData.listOfChildrenData)
                        {
                            if (sentenceData.bIsSentence)
                            {
                                diagramClientData.sentenceBoxGrps.SentenceDatas.Add(sentenceData);
                            }
                        }

                        diagramClientData.sentenceBoxGrps.bIsDiagramShowMode = bIsDiagramShowMode;
                        diagramClientData.sentenceBoxGrps.SetData();
                    }
                }
                else if (!childData.bIsSentence)
                {
                    if (childData.name.Contains("prefab-legend"))
                    {
                        GameObject _legendObj = Instantiate(Resources.Load("Prefabs/prefab-legend") as GameObject, _data.thisTf, true);
                        childData.GetData(_legendObj.GetComponent<RectTransform>());

                        string _name = childData.name;
                        if (childData.name.Contains("-spacing-"))
                        {
                            int _idxSpacing = _name.IndexOf("-spacing-", 0);
                            int _idxSpacingEnd = _name.IndexOf("pt", _idxSpacing + 9);
                            if (_idxSpacingEnd == -1)
                            {
                                _idxSpacingEnd = _name.IndexOf("-", _idxSpacing + 9);
                            }
                            if (_idxSpacingEnd == -1)
                            {
                                _idxSpacingEnd = _name.Length;
                            }

                            string _strSpace = _name.Substring(_idxSpacing + 9, _idxSpacingEnd - (_idxSpacing + 9));
                            Debug.Log("_strSpace " + _strSpace);
                            _legendObj.GetComponent<HorizontalLayoutGroup>().spacing = int.Parse(_strSpace);
                        }
                    }
                    else if (childData.name.Contains("prefab-layout-h"))
                    {
                        GameObject _layoutObj = Instantiate(Resources.Load("Prefabs/prefab-layout-h") as GameObject, _data.thisTf, true);
                        RectTransform _rectTf = _layoutObj.GetComponent<RectTransform>();
                        childData.GetData(_rectTf);
                        HorizontalLayoutGroup _layoutGroup = _layoutObj.GetComponent<HorizontalLayoutGroup>();

                        string _name = childData.name;
                        if (_name.Contains("-right"))
                        {
                            _rectTf.pivot = new Vector2(1, 0.5f);
                            _rectTf.anchoredPosition += new Vector2(_rectTf.sizeDelta.x * 0.5f, 0);
                            _name = _name.Replace("-right", "");
                        }
                        else if (_name.Contains("-left"))
                        {
                            _rectTf.pivot = new Vector2(0, 0.5f);
                            _rectTf.anchoredPosition -= new Vector2(_rectTf.sizeDelta.x * 0.5f, 0);
                            _name = _name.Replace("-left", "");
                        }
                        else if (_name.Contains("-top"))
                        {
                            RectTransformExtensions.SetAnchor(_rectTf, AnchorPresets.TopCenter, 0, 0);
                            _rectTf.pivot = new Vector2(0.5f, 1);
                            _name = _name.Replace("-top", "");
                        }
                        else if (_name.Contains("-center"))
                        {
                            _name = _name.Replace("-center", "");
                        }
                        else
                        {
                            _rectTf.pivot = new Vector2(0, 0.5f);
                            _rectTf.anchoredPosition -= new Vector2(_rectTf.sizeDelta.x * 0.5f, 0);
                        }

                        if (_name.Contains("-spacing-"))
                        {
                            int _idxSpacing = _name.IndexOf("-spacing-", 0);
                            int _idxSpacingEnd = _name.IndexOf("pt", _idxSpacing + 9);
                            if (_idxSpacingEnd == -1)
                            {
                                _idxSpacingEnd = _name.IndexOf("-", _idxSpacing + 9);
                            }
                            if (_idxSpacingEnd == -1)
                            {
                                _idxSpacingEnd = _name.Length;
                            }

                            string _strSpace = _name.Substring(_idxSpacing + 9, _idxSpacingEnd - (_idxSpacing + 9));
                            Debug.Log("_strSpace " + _strSpace);
                            _layoutGroup.spacing = int.Parse(_strSpace);
                        }

                        if (_name.Contains("-alignment("))
                        {
                            int _idxAlignment = _name.IndexOf("-alignment(", 0);
                            int _idxAlignmentEnd = _name.IndexOf(")", _idxAlignment + 11);
                            string _strAlignment = _name.Substring(_idxAlignment + 11, _idxAlignmentEnd - (_idxAlignment + 11));
                            Debug.Log("_strAlignment " + _strAlignment);

                            if (_strAlignment.Contains("upper"))
                            {
                                _layoutGroup.childAlignment = _strAlignment.Contains("center") ? TextAnchor.UpperCenter : _strAlignment.Contains("right") ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
                            }
                            else if (_strAlignment.Contains("middle"))
                            {
                                _layoutGroup.childAlignment = _strAlignment.Contains("center") ? TextAnchor.MiddleCenter : _strAlignment.Contains("right") ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
                            }
                            else if (_strAlignment.Contains("lower"))
                            {
                                _layoutGroup.childAlignment = _strAlignment.Contains("center") ? TextAnchor.LowerCenter : _strAlignment.Contains("right") ? TextAnchor.LowerRight : TextAnchor.LowerLeft;
                            }
                            Debug.Log($"center {_strAlignment.Contains("center")}");
                            Debug.Log($"right {_strAlignment.Contains("right")}");
                        }
                        Debug.Log($"childAlignment {_layoutGroup.childAlignment}");
                    }
                    else if (childData.name.Contains("prefab-layout-v"))
                    {
                        GameObject _layoutObj = Instantiate(Resources.Load("Prefabs/prefab-layout-v") as GameObject, _data.thisTf, true);
                        RectTransform _rectTf = _layoutObj.GetComponent<RectTransform>();
                        childData.GetData(_rectTf);
                        VerticalLayoutGroup _layoutGroup = _layoutObj.GetComponent<VerticalLayoutGroup>();

                        string _name = childData.name;
                        if (_name.Contains("-center"))
                        {
                            _name = _name.Replace("-center", "");
                            _rectTf.pivot = new Vector2(0.5f, 0.5f);
                        }
                        else
                        {
                            _rectTf.pivot = new Vector2(0.5f, 1);
                            _rectTf.anchoredPosition += new Vector2(0, _rectTf.sizeDelta.y * 0.5f);
                        }

                        if (_name.Contains("-spacing-"))
                        {
                            int _idxSpacing = _name.IndexOf("-spacing-", 0);
                            int _idxSpacingEnd = _name.IndexOf("pt", _idxSpacing + 9);
                            if (_idxSpacingEnd == -1)
                            {
                                _idxSpacingEnd = _name.IndexOf("-", _idxSpacing + 9);
                            }
                            if (_idxSpacingEnd == -1)
                            {
                                _idxSpacingEnd = _name.Length;
                            }

                            string _strSpace = _name.Substring(_idxSpacing + 9, _idxSpacingEnd - (_idxSpacing + 9));
                            Debug.Log("_strSpace " + _strSpace);
                            _layoutGroup.spacing = int.Parse(_strSpace);
                        }

                        if (_name.Contains("-alignment("))
                        {
                            int _idxAlignment = _name.IndexOf("-alignment(", 0);
                            int _idxAlignmentEnd = _name.IndexOf(")", _idxAlignment + 11);
                            string _strAlignment = _name.Substring(_idxAlignment + 11, _idxAlignmentEnd - (_idxAlignment + 11));
                            Debug.Log("_strAlignment " + _strAlignment);

                            if (_strAlignment.Contains("upper"))
                            {
                                _layoutGroup.childAlignment = _strAlignment.Contains("center") ? TextAnchor.UpperCenter : _strAlignment.Contains("right") ? TextAnchor.UpperRight : TextAnchor.UpperLeft;
                            }
                            else if (_strAlignment.Contains("middle"))
                            {
                                _layoutGroup.childAlignment = _strAlignment.Contains("center") ? TextAnchor.MiddleCenter : _strAlignment.Contains("right") ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
                            }
                            else if (_strAlignment.Contains("lower"))
                            {
                                _layoutGroup.childAlignment = _strAlignment.Contains("center") ? TextAnchor.LowerCenter : _strAlignment.Contains("right") ? TextAnchor.LowerRight : TextAnchor.LowerLeft;
                            }
                            Debug.Log($"center {_strAlignment.Contains("center")}");
                            Debug.Log($"right {_strAlignment.Contains("right")}");
                        }
                        Debug.Log($"childAlignment {_layoutGroup.childAlignment}");
                    }
                    else
                    {
                        GameObject _rectObj = Instantiate(Resources.Load("Prefabs/prefab-rectTf") as GameObject, _data.thisTf, true);
                        childData.GetData(_rectObj.GetComponent<RectTransform>());
                    }
                }

                LoadChildRecursive(childData);
            }
        }

        public void LoadImage(string _imgName, Image _targetImg)
        {
            if (!string.IsNullOrEmpty(_imgName))
            {
                if (_targetImg.name.Contains("dot-end"))
                {
                    _imgName = "dot-end.png";
                }

                if (_targetImg.name.Contains("dot-start"))
                {
                    _imgName = "dot-start.png";
                }
                StartCoroutine(LoadImage_Co(_imgName, _targetImg));
            }
        }

        IEnumerator LoadImage_Co(string _imgName, Image _targetImg)
        {
            string fullPath = "";

            fullPath = string.Format("{0}{1}", pathDiagramResource, _imgName);

            Debug.Log(fullPath);

            Texture2D myTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            byte[] _readData;
            if (fullPath.Contains("://") || fullPath.Contains(":///"))
            {
                Debug.Log("www path " + fullPath);
                var www = UnityEngine.Networking.UnityWebRequest.Get(fullPath);
                yield return www.SendWebRequest();
                _readData = www.downloadHandler.data;
                myTexture.LoadImage(_readData); //..this will auto-resize the texture dimensions.

                if (myTexture.width < 256)
                {
                    myTexture.filterMode = FilterMode.Point;
                }
                else
                {
                    myTexture.filterMode = FilterMode.Bilinear;
                }

                Sprite _sprite = SpriteFromTexture2D(myTexture);
                _targetImg.sprite = _sprite;
                _targetImg.SetNativeSize();
                www.Dispose();
                www = null;
            }
            else
            {
                Debug.Log("file path " + fullPath);
                File.SetAttributes(fullPath, FileAttributes.Normal);
                _readData = File.ReadAllBytes(fullPath);
                myTexture.LoadImage(_readData); //..this will auto-resize the texture dimensions.
                if (myTexture.width < 256)
                {
                    myTexture.filterMode = FilterMode.Point;
                }
                else
                {
                    myTexture.filterMode = FilterMode.Bilinear;
                }

                Sprite _sprite = SpriteFromTexture2D(myTexture);
                _targetImg.sprite = _sprite;
            }
        }

        Sprite SpriteFromTexture2D(Texture2D texture)
        {
            return Sprite.Create(texture, new Rect(0.0f, 0.0f, (float)texture.width, (float)texture.height), new Vector2(0.5f, 0.5f), 100.0f);
        }

        public void SetLocaleMode(DiagramLanguageMode languageMode, DiagramAudioPlayMode audioPlayMode, bool bIsDiagramShowMode = false)
        {
            Debug.Log($"SetLocaleMode {languageMode} {audioPlayMode}");
            this.languageMode = languageMode;
            this.audioPlayMode = audioPlayMode;
        }

        public void ApplyLocaleMode()
        {
            bool bIsKorean = languageMode == DiagramLanguageMode.Kr;

            SetAudioPlayMode(audioPlayMode);
            SetLanguageMode(languageMode);
            foreach (DiagramQuestionDao localeData in localeList)
            {
                Debug.Log("locale " + localeData.wordLocale);
                foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
                {
                    bool bIsEqual = textBox.correctWord.Equals(localeData.word);
                    Debug.Log($" bIsEqual {bIsEqual} correctWord {textBox.correctWord} locale word {localeData.word} ");
                    if (bIsEqual)
                    {
                        textBox.localeWord = localeData.wordLocale;
                    }
                }
            }
            if (bIsKorean)
            {
                foreach (DiagramQuestionDao localeData in localeList)
                {
                    Debug.Log("locale " + localeData.wordLocale);

                    foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
                    {
                        textBox.bIsLocaleMode = bIsKorean;
                        Debug.Log("textBox correctWord " + textBox.correctWord);
                        if (textBox.correctWord.Equals(localeData.word))
                        {
                            textBox.SetOverrideWordData(localeData.wordLocale, bIsDiagramShowMode);
                            if (languageMode == DiagramLanguageMode.Kr)
                            {
                                textBox.textWord.fontSize = 26;
                            }
                            else
                            {
                                textBox.textWord.fontSize = textBox.fontsizeOrigin;
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
                {
                    textBox.bIsLocaleMode = bIsKorean;
                    textBox.SetOverrideWordData(textBox.correctWord, bIsDiagramShowMode);
                    if (languageMode == DiagramLanguageMode.Kr)
                    {
                        textBox.textWord.fontSize = 26;
                    }
                    else
                    {
                        textBox.textWord.fontSize = textBox.fontsizeOrigin;
                    }
                }
            }
        }

        public void SetLanguageMode(DiagramLanguageMode languageMode)
        {
            if (sentenceBoxGrps != null)
            {
                foreach (DiagramSentenceBox box in sentenceBoxGrps.sentenceBoxes)
                {
                    box.languageMode = languageMode;
                }
            }

            foreach (DiagramTextBox box in diagramClientData.textBoxes)
            {
                box.languageMode = languageMode;
            }
        }

        public void SetAudioPlayMode(DiagramAudioPlayMode audioPlayMode)
        {
            this.audioPlayMode = audioPlayMode;
        }

        public void LoadSentenceBox(List<DiagramSentenceDao> _sentences, List<DiagramQuestionDao> _questionList)
        {
            bIsLoadingSentenceBox = true;

            #region 기존 childObject 삭제
            if (tfSentenceContainer.childCount != 0)
            {
                for (int i = tfSentenceContainer.childCount - 1; i >= 0; i--)
                {
                    Destroy(tfSentenceContainer.GetChild(i).gameObject);
                }
            }
            #endregion

            #region Size 설정
            float frameWidth = frameSentence.transform.parent.GetComponent<RectTransform>().rect.width;
            float fSpacingW = frameSentence.transform.parent.GetComponent<HorizontalLayoutGroup>().spacing;
            frameSentence.GetComponent<LayoutElement>().preferredWidth = frameWidth - Constants.fDiagramWidth - fSpacingW;
            LayoutRebuilder.ForceRebuildLayoutImmediate(frameSentence.transform.parent.GetComponent<RectTransform>());
            float width = tfSentenceContainer.GetComponent<RectTransform>().rect.width;
            #endregion

            GameObject sentenceboxGrps = Instantiate(Resources.Load("Prefabs/prefab-sentenceboxGrps") as GameObject, tfSentenceContainer, true);
            sentenceboxGrps.transform.localPosition = Vector3.zero;
            sentenceboxGrps.transform.localScale = Vector3.one;
            sentenceboxGrps.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 0);
            Debug.Log($"LoadSentenceBox width {width} ");

            sentenceBoxGrps = sentenceboxGrps.GetComponent<DiagramSentenceBoxGrps>();
            sentenceBoxGrps.bIsDiagramShowMode = bIsDiagramShowMode;
            sentenceBoxGrps.questionList = _questionList;
            sentenceBoxGrps.LoadSentenceBox(_sentences);
            _cntBox = _sentences.Count;
            _curCnt = 0;
            sentenceBoxGrps.onLoadingCompleteCallback = OnLoadingSentenceBoxComplete;
        }

        public void LoadSentenceBox(List<DiagramSentenceServerData> _sentences, List<DiagramQuestionDao> _questionList)
        {
            bIsLoadingSentenceBox = true;

            #region 기존 childObject 삭제
            if (tfSentenceContainer.childCount != 0)
            {
                for (int i = tfSentenceContainer.childCount - 1; i >= 0; i--)
                {
                    Destroy(tfSentenceContainer.GetChild(i).gameObject);
                }
            }
            #endregion

            #region Size 설정
            float width = tfSentenceContainer.GetComponent<RectTransform>().rect.width;
            #endregion

            GameObject sentenceboxGrps = Instantiate(Resources.Load("Prefabs/prefab-sentenceboxGrps") as GameObject, tfSentenceContainer, true);
            sentenceboxGrps.transform.localPosition = Vector3.zero;
            sentenceboxGrps.transform.localScale = Vector3.one;
            sentenceboxGrps.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 0);
            Debug.Log($"CoLoadSentenceBox width {width} ");

            sentenceBoxGrps = sentenceboxGrps.GetComponent<DiagramSentenceBoxGrps>();
            sentenceBoxGrps.questionList = _questionList;
            sentenceBoxGrps.LoadSentenceBox(_sentences);
            _cntBox = _sentences.Count;
            _curCnt = 0;
            sentenceBoxGrps.onLoadingCompleteCallback = OnLoadingSentenceBoxComplete;
        }

        void OnLoadingSentenceBoxComplete()
        {
            _curCnt++;
            if (_curCnt >= _cntBox)
            {
                foreach (DiagramTextBox box in sentenceBoxGrps.textBoxes)
                {
                    diagramClientData.textBoxes.Add(box);
                }

                bIsLoadingSentenceBox = false;
                Debug.Log($"<color=green>bIsLoadingSentenceBox {bIsLoadingSentenceBox} </color>");
            }
        }

        void CompleteQuestionSentenceBoxes()
        {
            if (sentenceBoxGrps == null)
            {
                return;
            }

            foreach (DiagramSentenceBox sentenceBox in sentenceBoxGrps.sentenceBoxes)
            {
                Button _btn = sentenceBox.btnSentenceBox;
                _btn.interactable = true;
                _btn.onClick.RemoveAllListeners();
                _btn.onClick.AddListener(() =>
                {
                    Debug.Log($"btnSentence onClick bIsClearQuestion {bIsClearQuestion}  ");
                    Debug.Log($"btnSentence onClick bIsLockInput {bIsLockInput}  ");
                    Debug.Log($"btnSentence onClick sentenceBox.bIsSoundPlay {sentenceBox.bIsSoundPlay}  ");
                    Debug.Log("btnSentence onClick sentenceAudioPath " + sentenceBox.sentenceServerData.sentenceAudioPath + "  ");
                    if (!bIsClearQuestion)
                    {
                        return;
                    }

                    if (bIsLockInput)
                    {
                        return;
                    }

                    if (sentenceBox.bIsSoundPlay)
                    {
                        return;
                    }

                    if (string.IsNullOrEmpty(sentenceBox.sentenceServerData.sentenceAudioPath))
                    {
                        return;
                    }

                    foreach (DiagramTextBox box in diagramClientData.textBoxes)
                    {
                        box.StopSoundBox();
                    }

                    foreach (DiagramSentenceBox box in sentenceBoxGrps.sentenceBoxes)
                    {
                        box.StopSoundBox();
                    }
                    AppManager.Instance.StopSound();

                    if (sentenceBox.sentenceServerData.sentenceAudioPath.Contains("http://content.examplenull"))
                    {
                        sentenceBox.sentenceServerData.sentenceAudioPath = "http://content.example/resource/diagram_sentence/diagram_sentence_test_audio.mp3";
                    }
                    AppManager.Instance.PlaySound(sentenceBox.sentenceServerData.sentenceAudioPath, null, delegate (float soundLength)
                    {
                        sentenceBox.SoundBox(soundLength);
                        bIsLockInput = false;
                        sentenceBox.bIsSoundPlay = false;
                    });

                    bIsLockInput = true;
                    sentenceBox.bIsSoundPlay = true;
                });
                sentenceBox.goAnswerBg.SetActive(true);
                sentenceBox.goAnswerSentence.SetActive(true);
                sentenceBox.textAnswerNo.text = sentenceBox.textID.text;

                string _oriSentence = sentenceBox.sentenceServerData.strSentence;
                string _newSentence = "";
                string _strColorHighlight = "<b><color=#0A95FF>";
                string _strColorNormal = "</color></b>";

                Debug.Log("Check Sentence " + _oriSentence + "  ");
                while (true)
                {       //^  0x5e
                    int _idxStart = _oriSentence.IndexOf("^", 0);
                    int _idxEnd = _oriSentence.IndexOf("^", _idxStart + 1);

                    Debug.Log($"_idxStart {_idxStart} _idxEnd {_idxEnd} ");
                    if (_idxStart == -1)
                    {
                        _newSentence = _oriSentence;
                        break;
                    }
                    else if (_idxStart != -1)
                    {
                        string _sentenceFront = _oriSentence.Substring(0, _idxStart);
                        Debug.Log("_sentenceFront " + _sentenceFront + "  ");
                        _newSentence += _sentenceFront;
                        _newSentence += _strColorHighlight;

                        string _sentenceHighlight = _oriSentence.Substring(_idxStart + 1, _idxEnd - _idxStart - 1);
                        _newSentence += _sentenceHighlight;
                        _newSentence += _strColorNormal;
                        Debug.Log("_newSentence " + _newSentence + "  ");
                    }

                    string _sentenceEnd = _oriSentence.Substring(_idxEnd + 1, _oriSentence.Length - _idxEnd - 1);
                    Debug.Log("_sentenceEnd " + _sentenceEnd + "  ");

                    if (_sentenceEnd.Contains("^"))
                    {
                        _oriSentence = _sentenceEnd;
                    }
                    else
                    {
                        _newSentence += _sentenceEnd;
                        Debug.Log("Complete _newSentence " + _newSentence + "  ");
                        break;
                    }

                }

                sentenceBox.textAnswerSentence.text = _newSentence;

                sentenceBox.goSoundPlayIcon.SetActive(false);
                sentenceBox.goSoundPlayMask.SetActive(false);
                sentenceBox.textSoundAnswerNo.text = sentenceBox.textID.text;
                string _strColorHighlightSound = "<b><color=#FFD600>";

                sentenceBox.textSoundAnswerSentence.text = _newSentence.Replace(_strColorHighlight, _strColorHighlightSound);
                DOVirtual.DelayedCall(0.1f, delegate
                {
                    if (sentenceBox.textAnswerSentence.textInfo.lineCount > 1)
                    {
                        sentenceBox.textAnswerNo.alignment = TMPro.TextAlignmentOptions.TopRight;
                        sentenceBox.textSoundAnswerNo.alignment = TMPro.TextAlignmentOptions.TopRight;
                    }
                    else
                    {
                        sentenceBox.textAnswerNo.alignment = TMPro.TextAlignmentOptions.MidlineRight;
                        sentenceBox.textSoundAnswerNo.alignment = TMPro.TextAlignmentOptions.MidlineRight;
                    }
                });
                sentenceBox.tfContents.gameObject.SetActive(false);
            }
        }

        public void ShowHighlightSentenceBoxes()
        {
            if (sentenceBoxGrps == null)
            {
                return;
            }

            foreach (DiagramSentenceBox sentenceBox in sentenceBoxGrps.sentenceBoxes)
            {
                Transform tfHighlightBg = sentenceBox.goAnswerBg.transform.GetChild(0);
                tfHighlightBg.gameObject.SetActive(true);
                Image _img = tfHighlightBg.GetComponent<Image>();
                _img.color = new Color(1, 1, 1, 1);
                _img.DOFade(0, 0.2f).SetDelay(1f).OnComplete(delegate
                {
                    tfHighlightBg.gameObject.SetActive(false);
                });
            }
        }

        public void ClickTextBoxItem(int _idxBtn)
        {
            Debug.Log($"ClickTextBoxItem  {_idxBtn} bIsLockInput {bIsLockInput}");
            if (bIsLockInput)
            {
                return;
            }
            bIsLockInput = true;
            StopHovering();

            DiagramTextBox _diagramTextBox = diagramClientData.textBoxes[_idxBtn];
            if (bIsClearQuestion)
            {
                foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
                {
                    textBox.StopSoundBox();
                }

                if (sentenceBoxGrps != null)
                {
                    foreach (DiagramSentenceBox box in sentenceBoxGrps.sentenceBoxes)
                    {
                        box.StopSoundBox();
                    }
                }
                AppManager.Instance.StopSound();

                AppManager.Instance.PlaySound(_diagramTextBox.audioPath, null, delegate (float soundLength)
                {
                    _diagramTextBox.SoundBox(soundLength);
                    bIsLockInput = false;
                });
                return;
            }

            if (_diagramTextBox.bIsCorrectWord)
            {
                bIsLockInput = false;
                return;
            }

            _diagramTextBox.SetActiveBox(!_diagramTextBox.bIsActive);
            selectedTextBox = _diagramTextBox.bIsActive ? _diagramTextBox : null;

            if (selectedTextBox != null && wordBank.selectedWordItem != null)
            {
                AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_in", 0.5f);
                wordBank.bIsLockInput = bIsLockInput;
                if (wordBank.selectedWordItem != null)
                {
                    wordBank.selectedWordItem.SelectedItem(true);
                }
                if (tfSentenceContainer.childCount != 0)
                {
                    _saveScrollBarPos = scrollRectSentence.verticalNormalizedPosition;
                }
                _diagramTextBox.InputWordData(wordBank.selectedWordItem, delegate
                {
#if UNITY_EDITOR
                    Debug.Log($"_diagramTextBox.bIsCorrect  {_diagramTextBox.bIsCorrectWord}");
#endif

                    _diagramTextBox.SetCorrectBox();

                    if (_diagramTextBox.bIsCorrectWord)
                    {
                        AppManager.Instance.PlayEffectNoOneShot("sound_studycommon_sfx_answer", 0.5f);
                        RequestBookDiagramAnswer(_diagramTextBox, delegate
                        {
#if UNITY_EDITOR
                            Debug.Log("<b><i><color=green>bIsCorrectWord</color></i></b>  ");
#endif
                            selectedTextBox = null;

                            bool bIsComplete = true;
                            int completeCount = 0;
                            foreach (DiagramTextBox box in diagramClientData.textBoxes)
                            {
                                if (!box.bIsCorrectWord)
                                {
                                    bIsComplete = false;
                                }
                                else
                                {
                                    completeCount++;
                                }
                            }

                            if (completeCount >= questionList.Count)
                            {
                                bIsComplete = true;
                            }

                            if (bIsComplete)
                            {
                                CompleteQuestion();
                            }
                            else
                            {
                                wordBank.ShuffleItems(true);
                                wordBank.selectedWordItem.SetActiveItem(true);
                                if (onCorrectQuiz != null)
                                {
                                    onCorrectQuiz.Invoke();
                                }
                                wordBank.UnSelectedWordItem();
                                bIsLockInput = false;
                            }
                        });

                        if (tfSentenceContainer.childCount != 0)
                        {
                            DOVirtual.DelayedCall(0.5f, () =>
                            {
                                scrollRectSentence.verticalNormalizedPosition = _saveScrollBarPos;
                            });
                        }
                    }
                    else
                    {
                        _diagramTextBox.wrongCnt++;
                        ReturnWordData();
                    }
                });
            }
            else
            {
                AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select", 0.5f);
                if (_diagramTextBox.bIsActive)
                {
                    foreach (var _box in diagramClientData.textBoxes)
                    {
                        if (_box != _diagramTextBox)
                        {
                            if (!_box.bIsCorrectWord && !_box.bIsNotUseTextBox)
                            {
                                _box.SetActiveBox(false);
                            }
                        }
                    }

                    wordBank.HoverItems();
                }

                bIsLockInput = false;
            }
        }

        public IEnumerator CoHoverAllItems()
        {
            bIsLockInput = true;

            if (frameSentence.activeSelf)
            {
                while (bIsLoadingSentenceBox)
                {
                    yield return null;
                }
            }

            foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
            {
                textBox.GetComponent<CanvasGroup>().alpha = 1;
            }

            if (!string.IsNullOrEmpty(directionAudioPath))
            {
                bool _soundEnd = false;
                AppManager.Instance.PlaySound(directionAudioPath, () => _soundEnd = true, null);
                while (!_soundEnd)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            #region Answer Set
            if (bIsCorrectMode && bIsUnusedBoxMode)
            {
                foreach (DiagramTextBox box in diagramClientData.textBoxes)
                {
                    box.GetComponent<CanvasGroup>().alpha = 1;
                    box.ForceCorrectWordData(false);

                }

                yield return new WaitForSeconds(1);

                foreach (DiagramTextBox box in diagramClientData.textBoxes)
                {
                    box.GetComponent<CanvasGroup>().alpha = 1;
                    box.SetNotUseTextBox();
                }

                bIsCompleteLoading = true;
            }
            else if (bIsCorrectMode)
            {
                foreach (DiagramTextBox box in diagramClientData.textBoxes)
                {
                    box.GetComponent<CanvasGroup>().alpha = 1;
                    box.ForceCorrectWordData(bIsDiagramShowMode);
                }

                bIsCompleteLoading = true;
            }
            else if (bIsUnusedBoxMode)
            {
                foreach (DiagramTextBox box in diagramClientData.textBoxes)
                {
                    box.GetComponent<CanvasGroup>().alpha = 1;
                    box.SetNotUseTextBox();
                }

                bIsCompleteLoading = true;
            }
            else
            {
                #region HoverAll
                foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
                {
                    if (textBox.gameObject.activeSelf)
                    {
                        if (!textBox.bIsCorrectWord && !textBox.bIsNotUseTextBox)
                        {
                            textBox.GetComponent<CanvasGroup>().alpha = 1;
                            textBox.HoverBox(true);
                            if (!textBox.bIsCorrectWord)
                            {
                                AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);
                            }

                            yield return new WaitForSeconds(0.2f);
                        }
                    }
                }

                if (wordBank != null)
                {
                    foreach (var item in wordBank.words)
                    {
                        if (item.gameObject.activeSelf)
                        {
                            item.rectTf.GetComponent<CanvasGroup>().DOFade(1, 0.25f);
                            item.HoverItem(true);
                            AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);
                            yield return new WaitForSeconds(0.2f);
                        }
                    }
                }
                #endregion
            }
            #endregion

            bIsLockInput = false;
        }

        public void StopHovering()
        {
            StopAllCoroutines();
            foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
            {
                if (textBox.gameObject.activeSelf)
                {
                    textBox.StopHoverBox();
                }
            }
            if (wordBank != null)
            {
                foreach (var item in wordBank.words)
                {
                    if (item.gameObject.activeSelf)
                    {
                        item.StopHoverItem();
                    }
                }
            }
        }

        public void HoverTextBoxes()
        {
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);
            foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
            {
                textBox.HoverBox(false);
            }
        }

        public void StopSoundBoxes()
        {
            foreach (var textBox in diagramClientData.textBoxes)
            {
                textBox.StopSoundBox();
            }

            if (sentenceBoxGrps != null)
            {
                foreach (var box in sentenceBoxGrps.sentenceBoxes)
                {
                    box.StopSoundBox();
                }
            }
            AppManager.Instance.StopSound();
        }

        public void ShowHighlightTextBoxes()
        {
            AppManager.Instance.PlayEffect("sound_studycommon_sfx_list_select", 0.5f);
            foreach (DiagramTextBox textBox in diagramClientData.textBoxes)
            {
                textBox.ShowHighlightTextBox();
            }
        }

        public void ConnectedWordBank()
        {
            Debug.Log("DiagramObject ConnetedWordBank");
            if (wordBank == null)
            {
                return;
            }

            wordBank.onClickWordItem = delegate ()
            {
                if (bIsLockInput)
                {
                    return;
                }

                bIsLockInput = true;
                if (selectedTextBox != null && wordBank.selectedWordItem != null)
                {
                    AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_in", 0.5f);
                    wordBank.bIsLockInput = bIsLockInput;
                    StopHovering();
                    foreach (var item in wordBank.words)
                    {
                        if (wordBank.selectedWordItem != item)
                        {
                            item.UnSelectedItem();
                        }
                    }
                    wordBank.selectedWordItem.SelectedItem(true);

                    if (tfSentenceContainer.childCount != 0)
                    {
                        _saveScrollBarPos = scrollRectSentence.verticalNormalizedPosition;
                    }
                    selectedTextBox.InputWordData(wordBank.selectedWordItem, delegate
                    {

#if UNITY_EDITOR
                        Debug.Log($"_diagramTextBox.bIsCorrect  {selectedTextBox.bIsCorrectWord}");
#endif

                        selectedTextBox.SetCorrectBox();

                        if (selectedTextBox.bIsCorrectWord)
                        {
                            AppManager.Instance.PlayEffectNoOneShot("sound_studycommon_sfx_answer", 0.5f);
                            RequestBookDiagramAnswer(selectedTextBox, delegate
                            {
#if UNITY_EDITOR
                                Debug.Log("<b><i><color=green>bIsCorrectWord</color></i></b>  ");
#endif
                                selectedTextBox = null;

                                bool bIsComplete = true;
                                int completeCount = 0;
                                foreach (DiagramTextBox box in diagramClientData.textBoxes)
                                {
                                    if (!box.bIsCorrectWord)
                                    {
                                        bIsComplete = false;
                                    }
                                    else
                                    {
                                        completeCount++;
                                    }
                                }

                                if (completeCount >= questionList.Count)
                                {
                                    bIsComplete = true;
                                }

                                if (bIsComplete)
                                {
                                    CompleteQuestion();
                                }
                                else
                                {
                                    wordBank.ShuffleItems(true);
                                    wordBank.selectedWordItem.SetActiveItem(true);
                                    if (onCorrectQuiz != null)
                                    {
                                        onCorrectQuiz();
                                    }
                                    wordBank.UnSelectedWordItem();
                                    selectedTextBox = null;
                                    bIsLockInput = false;
                                }
                            });

                            if (tfSentenceContainer.childCount != 0)
                            {
                                DOVirtual.DelayedCall(0.5f, () =>
                                {
                                    scrollRectSentence.verticalNormalizedPosition = _saveScrollBarPos;
                                });
                            }
                        }
                        else
                        {
                            selectedTextBox.wrongCnt++;
                            ReturnWordData();
                        }
                    });
                    return;
                }

                AppManager.Instance.PlayEffect("sound_studycommon_sfx_example_select", 0.5f);
                bIsLockInput = false;

                if (wordBank.selectedWordItem == null)
                {
                    return;
                }

                HoverTextBoxes();
            };
        }

        private void ReturnWordData()
        {
            AppManager.Instance.PlayEffectNoOneShot("sound_studycommon_sfx_wrong", 0.5f);
            Debug.Log($"ReturnWordData bIsReturnWord {bIsReturnWord} bIsLockInput {bIsLockInput}");
            if (bIsReturnWord)
            {
                return;
            }

            bIsReturnWord = true;

            StopCoroutine("CoReturnWordData");
            StartCoroutine("CoReturnWordData");
        }

        private IEnumerator CoReturnWordData()
        {

            yield return new WaitForSeconds(0.5f);
            wordBank.UnSelectedWordItem();
            selectedTextBox.ReturnWordData();
            selectedTextBox = null;
            bIsLockInput = false;
            bIsReturnWord = false;
            wordBank.bIsLockInput = bIsLockInput;
            Debug.Log($"Exit ReturnWordData {bIsReturnWord}");
            if (tfSentenceContainer.childCount != 0)
            {
                yield return new WaitForSeconds(0.5f);
                scrollRectSentence.verticalNormalizedPosition = _saveScrollBarPos;
            }
        }
    }
}
