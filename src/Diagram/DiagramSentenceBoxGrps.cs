/*
 * Builds a vertical stack of sentence boxes under one container and collects the text boxes they
 * report. Both LoadSentenceBox overloads clear the container and then start a coroutine that
 * creates one box per sentence. Each box must report completion before the next is created.
 * SetData instead builds every box from SentenceDatas in one pass without waiting. Each box calls
 * back here as its text boxes are added, so they can get an id from questionList, and again when
 * it finishes, so completions can be counted. When the count reaches SentenceDatas.Count,
 * onLoadingCompleteCallback fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Lorleria.Http;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Diagram
{
    public class DiagramSentenceBoxGrps : MonoBehaviour
    {
        /// <summary>
        /// Raised from onSingleBoxLoadingCompleteCallback once the completed-box count reaches
        /// SentenceDatas.Count.
        /// </summary>
        public Action onLoadingCompleteCallback; 


        /// <summary>
        /// Source list for SetData; both LoadSentenceBox overloads empty it.
        /// </summary>
        public List<DiagramObjectData> SentenceDatas = new List<DiagramObjectData>();

        /// <summary>
        /// Every text box reported by a child sentence box, in the order reported, whether or not
        /// an id was found for it.
        /// </summary>
        public List<DiagramTextBox> textBoxes= new List<DiagramTextBox>();
        /// <summary>
        /// Parent of the sentence boxes; its RectTransform gives the box width and its
        /// VerticalLayoutGroup is toggled to relayout.
        /// </summary>
        [SerializeField] private Transform thisTf;

        public bool bIsDiagramShowMode;
        
        /// <summary>
        /// Passed to each box and searched by word to give text boxes an id; must be set before any
        /// text box with an empty id is reported.
        /// </summary>
        public List<DiagramQuestionDao> questionList;
        public List<DiagramSentenceBox> sentenceBoxes = new List<DiagramSentenceBox>(); 

        /// <summary>
        /// Reset to zero only in SetData.
        /// </summary>
        private int cntCompleteBox;
        public void LoadSentenceBox(List<DiagramSentenceServerData> _sentences)
        {
            Debug.Log("LoadSentenceBox  ");
            SentenceDatas.Clear();
            textBoxes.Clear();
            sentenceBoxes.Clear();
            
            // GameObject.Destroy takes effect at the end of the frame, so the old children are
            // still present while the new coroutine starts.
            for (int i = thisTf.childCount - 1; i >= 0; i--) {
                GameObject.Destroy(thisTf.GetChild(i).gameObject);
            }
            StartCoroutine(CoLoadSentenceBox(_sentences));
        }
        
        
        private IEnumerator CoLoadSentenceBox(List<DiagramSentenceServerData> _sentences)
        {
            // Read once, so every box gets the width the container had when loading began.
            float width = thisTf.GetComponent<RectTransform>().rect.width;
            Debug.Log($"CoLoadSentenceBox width {width} ");
            
            int _cnt = 0;
            foreach (DiagramSentenceServerData data in _sentences)
            {
                bool bIsCompleteSentence = false;
                _cnt += 1;
                
                // The first nine sentences use the standard prefab and the tenth onward the "-ten"
                // one; with 12 sentences that is 9 standard and 3 "-ten".
                GameObject prefab = (GameObject) Resources.Load(_cnt < 10 ? "Prefabs/prefab-sentenceGrp" : "Prefabs/prefab-sentenceGrp-ten") ;
                // Instantiated keeping world position, so local position and scale are reset right
                // after.
                GameObject g = GameObject.Instantiate(prefab, thisTf, true);
                g.transform.localPosition = Vector3.zero;
                g.transform.localScale = Vector3.one;
                g.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 43);

                DiagramSentenceBox _sentenceBox = g.GetComponent<DiagramSentenceBox>();
                
                _sentenceBox.bIsDiagramShowMode = bIsDiagramShowMode;
                _sentenceBox.onAddTextBoxCallback += onAddTextBoxCallback;
                // Turning the layout group off and back on 0.1 s later makes it lay out its
                // children again once a box has changed size.
                _sentenceBox.onRefleshTextBox += () =>
                {
                    Debug.Log("onRefleshTextBox  ");
                    thisTf.GetComponent<VerticalLayoutGroup>().enabled = false;
                    DOVirtual.DelayedCall(0.1f, () =>
                    {
                        thisTf.GetComponent<VerticalLayoutGroup>().enabled = true;
                    });
                };
                
                _sentenceBox.SetData(data, questionList);
                // Adds the box to sentenceBoxes only when it has finished, so the list follows
                // completion order.
                _sentenceBox.onLoadingCompleteCallback = () =>
                {
                    bIsCompleteSentence = true;

                    onSingleBoxLoadingCompleteCallback();
                    sentenceBoxes.Add(_sentenceBox);
                };
                
                // Yields one frame at a time until this box reports completion, so boxes load
                // strictly one after another; if it never reports, the coroutine stays here.
                while(!bIsCompleteSentence) {
                    yield return null;
                }
                
            }
        }


        
        public void LoadSentenceBox(List<DiagramSentenceDao> _sentences)
        {
            SentenceDatas.Clear();
            textBoxes.Clear();
     
            for (int i = thisTf.childCount - 1; i >= 0; i--) {
                GameObject.Destroy(thisTf.GetChild(i).gameObject);
            }
            StartCoroutine(CoLoadSentenceBox(_sentences));
        }
        private IEnumerator CoLoadSentenceBox(List<DiagramSentenceDao> _sentences)
        {
            Debug.Log("CoLoadSentenceBox  ");
            
            float width = thisTf.GetComponent<RectTransform>().rect.width;
            
            int _cnt = 0;
            foreach (DiagramSentenceDao data in _sentences)
            {
                bool bIsCompleteSentence = false;
                _cnt += 1;
                
                GameObject prefab = (GameObject) Resources.Load(_cnt < 10 ? "Prefabs/prefab-sentenceGrp" : "Prefabs/prefab-sentenceGrp-ten") ;
                GameObject g = GameObject.Instantiate(prefab, thisTf, true);
                g.transform.localPosition = Vector3.zero;
                g.transform.localScale = Vector3.one;
                g.GetComponent<RectTransform>().sizeDelta = new Vector2(width, 43);

                DiagramSentenceBox _sentenceBox = g.GetComponent<DiagramSentenceBox>();

                _sentenceBox.bIsDiagramShowMode = bIsDiagramShowMode;
                _sentenceBox.onAddTextBoxCallback += onAddTextBoxCallback;
                _sentenceBox.onRefleshTextBox += () =>
                {
                    Debug.Log("onRefleshTextBox  ");
                    thisTf.GetComponent<VerticalLayoutGroup>().enabled = false;
                    DOVirtual.DelayedCall(0.1f, () =>
                    {
                        thisTf.GetComponent<VerticalLayoutGroup>().enabled = true;
                    });
                };

                _sentenceBox.SetData(data, questionList);
                _sentenceBox.onLoadingCompleteCallback = () =>
                {
                    bIsCompleteSentence = true;
                    onSingleBoxLoadingCompleteCallback();
                    
                    sentenceBoxes.Add(_sentenceBox);
                };

                while (!bIsCompleteSentence)
                {
                    yield return null;
                }
            }

        }
        /// <summary>
        /// Creates a box for every entry in SentenceDatas in one pass without waiting, so boxes may
        /// finish in any order; these boxes are not added to sentenceBoxes.
        /// </summary>
        public void SetData()
        {
            cntCompleteBox = 0;
            textBoxes.Clear();
            
            int _cnt = 0;
            foreach (DiagramObjectData data in SentenceDatas)
            {
               
                _cnt += 1;
                
                // Same rule as the loading coroutines: sentences 1 to 9 use the standard prefab,
                // 10 and up the "-ten" one.
                GameObject prefab = (GameObject) Resources.Load(_cnt < 10 ? "Prefabs/prefab-sentenceGrp" : "Prefabs/prefab-sentenceGrp-ten") ;
                GameObject g = GameObject.Instantiate(prefab, thisTf, true);
                g.transform.localPosition = Vector3.zero;
                g.transform.localScale = Vector3.one;

                DiagramSentenceBox _sentenceBox = g.GetComponent<DiagramSentenceBox>();
                _sentenceBox.onLoadingCompleteCallback += onSingleBoxLoadingCompleteCallback;
                _sentenceBox.onAddTextBoxCallback += onAddTextBoxCallback;
                _sentenceBox.onRefleshTextBox += () =>
                {
                    Debug.Log("onRefleshTextBox  ");
                    thisTf.GetComponent<VerticalLayoutGroup>().enabled = false;
                    DOVirtual.DelayedCall(0.1f, () =>
                    {
                        thisTf.GetComponent<VerticalLayoutGroup>().enabled = true;
                    });
                };

                _sentenceBox.SetData(data);
            }
        }
        
        
        
        /// <summary>
        /// Counts finished boxes; at the target it raises onLoadingCompleteCallback first and then
        /// forces one relayout of the whole stack.
        /// </summary>
        private void onSingleBoxLoadingCompleteCallback()
        {

            cntCompleteBox += 1;
            Debug.Log($"onSingleBoxLoadingCompleteCallback  cntCompleteBox {cntCompleteBox} SentenceDatas.Count {SentenceDatas.Count} ");
            
            if (cntCompleteBox >= SentenceDatas.Count)
            {

                onLoadingCompleteCallback?.Invoke();
                
                thisTf.GetComponent<VerticalLayoutGroup>().enabled = false;
                DOVirtual.DelayedCall(0.1f, () =>
                {
                    thisTf.GetComponent<VerticalLayoutGroup>().enabled = true;
                });
            }
            
        }

        private void onAddTextBoxCallback(DiagramTextBox _textBox)
        {
            // Only text boxes without an id are matched; an id that is already set is kept.
            if (string.IsNullOrEmpty(_textBox.id))
            {
                // Prefers the first question with the same word that is not yet a connected box.
                int index = questionList.FindIndex(q => q.bIsConnectedBox == false && q.word.Equals(_textBox.correctWord));

                Debug.Log($"onAddTextBoxCallback FindIndex {index} questionList.Count {questionList.Count}");
                if (index != -1)
                {
                    _textBox.id = questionList[index].textId;
                }
                else
                {
                    // Reached only when no unconnected question has this word, so the first
                    // question with a matching word is connected and its id is used; if no word
                    // matches, id stays empty.
                    foreach (DiagramQuestionDao VARIABLE in questionList)
                    {
                        Debug.Log(" word list VARIABLE.word " + VARIABLE.word);
                        
                        if (VARIABLE.word.Equals(_textBox.correctWord))
                        {
                            
                            if (VARIABLE.bIsConnectedBox)
                            {
                                _textBox.id = VARIABLE.textId;
                            }
                            
                            Debug.Log("find word list " + _textBox.correctWord + " VARIABLE.word " + VARIABLE.word );
                            break;
                        }
                    }
                }
                
            }

            // In show mode every reported text box is marked correct and shown as such.
            if (bIsDiagramShowMode)
            {
                _textBox.bIsCorrectWord = true;
                _textBox.SetCorrectBox();
            }
                
            
            
            textBoxes.Add(_textBox);

            Debug.Log($"onAddTextBoxCallback {_textBox.correctWord} count {textBoxes.Count} id {_textBox.id}");
        }



        /// <summary>
        /// Only boxes from the LoadSentenceBox paths are in sentenceBoxes, so boxes built by
        /// SetData are not rechecked here.
        /// </summary>
        public void RefleshSentenceBoxes()
        {
            Debug.Log($"RefleshSentenceBoxes {sentenceBoxes.Count}");
            foreach (DiagramSentenceBox _diagramSentenceBox in sentenceBoxes)
            {
                _diagramSentenceBox.CheckLineWidth();
            }
        }
    }
}
