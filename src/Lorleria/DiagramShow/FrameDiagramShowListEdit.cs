/*
 * Runs a list-editing screen for diagram entries. CopyToEditData fills editDiagramList with new
 * DiagramDao objects. OnEnable wires a three-option combo box, and each option re-sorts that list,
 * shows one of three panels and binds that panel's scroll list and buttons to it. Every mode first
 * calls InitEditDiagramList, which strips topic header rows and clears selection, so switching
 * mode drops the earlier selection. The state of the 'all' and preset buttons lives in locals
 * captured by the closures of each Enable call, so it resets whenever a mode is shown again.
 */
namespace Lorleria.DiagramShow
{
    using UnityEngine;
    using DG.Tweening;
    using System.Collections.Generic;
    using System;
    using Lorleria.Http;
    using Lorleria.DiagramShow.DiagramListEdit;
    using System.Linq;
    using TMPro;
    public class FrameDiagramShowListEdit:MonoBehaviour
    {
        [Header("[ Common ]")]
        public Lorleria.Common.ComboBox comboBox;
        /// <summary>
        /// Shown and hidden together with the combo box's item container and dimmed layer.
        /// </summary>
        public GameObject goShadowBgComboBox;
        public GameObject objBackBtn;
        public GameObject objSaveBtn;

        [Header("[ Panel Sort Type ]")]
        public GameObject pnlRecent;
        public GameObject pnlTopic;
        public GameObject pnlSchedule;

        /// <summary>
        /// Working list that the panels display and edit. In Topic mode it also holds inserted
        /// header entries flagged bIsTopicType, and EnableTopic replaces it with a new list
        /// instance.
        /// </summary>
        public List<DiagramDao> editDiagramList = new List<DiagramDao>();

        /// <summary>
        /// Text colors for unselected and selected combo items and for the labels of the preset
        /// count buttons.
        /// </summary>
        private Color _defaultColor = Extention.hexToColor("#6A6A6A");
        private Color _selectedColor = Extention.hexToColor("#445BCE");

        /// <summary>
        /// Clears and refills the working list with one new DiagramDao per source entry, built
        /// through CopySimpleDiagramDao. The order matches _diagramList until a mode re-sorts it.
        /// </summary>
        public void CopyToEditData(List<DiagramDao> _diagramList, Action _onComplete = null)
        {
            editDiagramList.Clear();

            foreach(DiagramDao item in _diagramList)
            {
                editDiagramList.Add(new DiagramDao().CopySimpleDiagramDao(item));
            }
        }

        private void OnEnable()
        {
            // Captured by all three listeners below, so the dimmed layer, the header button and
            // each item share one open/closed flag. A new flag is made on every enable, and the
            // list starts closed.
            bool _bIsShowComboBox = false;

            comboBox.itemContainer.SetActive(_bIsShowComboBox);
            comboBox.objDimmed.SetActive(_bIsShowComboBox);
            goShadowBgComboBox.SetActive(_bIsShowComboBox);
            // Listeners are removed before adding, so repeated enables don't stack handlers on the
            // same button.
            comboBox.objDimmed.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
            // Tapping the dimmed layer outside the list always closes it.
            comboBox.objDimmed.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => 
            {
                AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);

                _bIsShowComboBox = false;

                comboBox.objArrowDown.SetActive(!_bIsShowComboBox);
                comboBox.objArrowUp.SetActive(_bIsShowComboBox);
                comboBox.itemContainer.SetActive(_bIsShowComboBox);
                comboBox.objDimmed.SetActive(_bIsShowComboBox);
                goShadowBgComboBox.SetActive(_bIsShowComboBox);
            });

            comboBox.objSelectedItem.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
            // The header button toggles the list and plays an open or close sound to match.
            comboBox.objSelectedItem.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => 
            {
                _bIsShowComboBox = !_bIsShowComboBox;
                AppManager.Instance.PlayEffect(_bIsShowComboBox ? "sound_common_button_default_in" : "sound_common_button_default_close", 0.5f);

                comboBox.objArrowDown.SetActive(!_bIsShowComboBox);
                comboBox.objArrowUp.SetActive(_bIsShowComboBox);
                comboBox.itemContainer.SetActive(_bIsShowComboBox);
                comboBox.objDimmed.SetActive(_bIsShowComboBox);
                goShadowBgComboBox.SetActive(_bIsShowComboBox);

                // Item handlers are bound again only on opening. Each item's highlight is
                // refreshed so that the entry equal to comboBox.idxCombo shows the selected
                // background and color.
                if(_bIsShowComboBox)
                {
                    for(int i = 0; i < comboBox.items.Count; i++)
                    {
                        // Copy of i, so each closure keeps its own index instead of sharing the
                        // loop variable.
                        int _idx = i;
                        comboBox.items[i].GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
                        comboBox.items[i].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => 
                        {
                            AppManager.Instance.PlayEffect("sound_common_button_default_close", 0.5f);
                            // Stores the choice before applying it, so the next opening highlights
                            // it.
                            comboBox.idxCombo = _idx;
                            SelectedComboBoxItem(comboBox.idxCombo);

                            _bIsShowComboBox = false;

                            comboBox.objArrowDown.SetActive(!_bIsShowComboBox);
                            comboBox.objArrowUp.SetActive(_bIsShowComboBox);
                            comboBox.itemContainer.SetActive(_bIsShowComboBox);
                            comboBox.objDimmed.SetActive(_bIsShowComboBox);
                            goShadowBgComboBox.SetActive(_bIsShowComboBox);
                        });

                        comboBox.items[i].GetComponent<ComboItem>().objSelectBg.SetActive(comboBox.idxCombo == _idx);
                        comboBox.items[i].GetComponent<ComboItem>().textItem.color = comboBox.idxCombo == _idx ? _selectedColor : _defaultColor;
                    }
                }
            });

            // Applies the stored combo index on enable, so the panel for that mode is built at
            // once.
            SelectedComboBoxItem(comboBox.idxCombo);
        }

        /// <summary>
        /// Maps combo index 0, 1 and 2 to Recent, Topic and Schedule. Any other index leaves the
        /// panels untouched.
        /// </summary>
        private void SelectedComboBoxItem(int _idx)
        {
            switch(_idx)
            {
                case 0:
                {
                    EnableRecent();
                    break;
                }

                case 1:
                {
                    EnableTopic();
                    break;
                }

                case 2:
                {
                    EnableSchedule();
                    break;
                }
            }
        }

        private void InitEditDiagramList()
        {
            // Walks backward so that RemoveAt doesn't shift entries not yet visited. Header
            // entries are removed and all others are deselected.
            for(int i = editDiagramList.Count - 1; i >= 0; i--)
            {
                if(!editDiagramList[i].bIsTopicType)
                {
                    editDiagramList[i].bIsSelected = false;
                }
                else
                {
                    editDiagramList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Over the limit it plays an error sound and shows the limit toast instead of the count.
        /// It only reports and changes no selection.
        /// </summary>
        private void ShowSelectedCnt(int curBookCnt)
        {
            Debug.Log("ShowSelectedCnt " + curBookCnt);

            if(curBookCnt > Constants.maxCntDiagramShowListEdit)
            {
                AppManager.Instance.PlayEffect("sound_common_sfx_error", 0.5f);
                AppManager.Instance.ShowToastDiagramShow(LocalizeData.GetFormatString("text_check_bookcnt_02", Constants.maxCntDiagramShowListEdit));
                return;
            }

            AppManager.Instance.ShowToastDiagramShow(string.Format("Selected {0}", curBookCnt));
        }

        /// <summary>
        /// Counts selected entries that are not topic headers, so a checked header row never adds
        /// to the total.
        /// </summary>
        public int GetEnableBookCount()
        {
            int _cnt = 0;

            foreach(DiagramDao item in editDiagramList)
            {
                if(!item.bIsTopicType && item.bIsSelected) _cnt++;
            }

            return _cnt;
        }

        private void EnableRecent()
        {
            comboBox.objSelectedItem.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Recent";

            InitEditDiagramList();

            // Comparing y to x sorts by newest study date first.
            editDiagramList.Sort((x, y) => DateTime.Compare(y.dtStudyDate, x.dtStudyDate));

            pnlRecent.SetActive(true);
            pnlTopic.SetActive(false);
            pnlSchedule.SetActive(false);

            Lorleria.DiagramShow.DiagramListEdit.PanelRecent _pnl = this.pnlRecent.GetComponent<Lorleria.DiagramShow.DiagramListEdit.PanelRecent>();

            // Pooled items from the previous fill are cleared before SetData binds the list again.
            foreach(DiagramShowItem _item in _pnl.scrollRectCtrl.itemContainer.GetComponentsInChildren<DiagramShowItem>())
            {
                _item.ClearPoolItem();
            }

            // These three locals are shared by the 'all' button, the preset buttons and the change
            // handler. They exist once per call, so showing Recent again starts with nothing
            // checked.
            bool bIsAllSelected = false;
            _pnl.btnAll.transform.GetChild(0).gameObject.SetActive(!bIsAllSelected);
            _pnl.btnAll.transform.GetChild(1).gameObject.SetActive(bIsAllSelected);

            // On each preset button, child 0 and child 1 are the off and on visuals and child 2 is
            // the label.
            List<UnityEngine.UI.Button> BookCountBtns = new List<UnityEngine.UI.Button>();

            int selectedBookCntIdx = -1;
            bool bIsSelectedBookCnt = false;

            BookCountBtns.Add(_pnl.btnSelect01);
            BookCountBtns.Add(_pnl.btnSelect02);
            BookCountBtns.Add(_pnl.btnSelect03);

            for(int i = 0; i < BookCountBtns.Count; i++)
            {
                BookCountBtns[i].transform.GetChild(0).gameObject.SetActive(true);
                BookCountBtns[i].transform.GetChild(1).gameObject.SetActive(false);
                BookCountBtns[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = _defaultColor;
            }

            // Handlers are bound in SetData's completion callback, after the list has been filled.
            _pnl.scrollRectCtrl.SetData(editDiagramList, () => 
            {
                _pnl.btnAll.onClick.RemoveAllListeners();
                _pnl.btnAll.onClick.AddListener(() => 
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

                    bIsAllSelected = !bIsAllSelected;
                    _pnl.btnAll.transform.GetChild(0).gameObject.SetActive(!bIsAllSelected);
                    _pnl.btnAll.transform.GetChild(1).gameObject.SetActive(bIsAllSelected);

                    foreach(DiagramDao item in editDiagramList)
                    {
                        item.bIsSelected = bIsAllSelected;
                        item.onChangeItem?.Invoke(item);
                    }

                    // Toggling 'all' drops any active preset, so only one selection mode shows as
                    // on.
                    if(selectedBookCntIdx != -1)
                    {
                        selectedBookCntIdx = -1;
                        bIsSelectedBookCnt = false;
                        for(int i = 0; i < BookCountBtns.Count; i++)
                        {
                            BookCountBtns[i].transform.GetChild(0).gameObject.SetActive(true);
                            BookCountBtns[i].transform.GetChild(1).gameObject.SetActive(false);
                            BookCountBtns[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = _defaultColor;
                        }
                    }
                });

                for(int i = 0; i < BookCountBtns.Count; i++)
                {
                    int _idx = i;
                    var _btnRank = BookCountBtns[_idx];

                    _btnRank.onClick.RemoveAllListeners();
                    _btnRank.onClick.AddListener(() => 
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

                        // Tapping the active preset turns it off. Tapping another preset, or any
                        // preset while none is active, turns that one on.
                        if(bIsSelectedBookCnt && selectedBookCntIdx == _idx)
                        {
                            bIsSelectedBookCnt = false;
                            selectedBookCntIdx = -1;
                        }
                        else
                        {
                            // selectedBookCntIdx is -1 whenever bIsSelectedBookCnt is false,
                            // because the two are always set together. So this evaluates to true
                            // in every case that reaches it.
                            bIsSelectedBookCnt = _idx != selectedBookCntIdx;
                        }

                        if(bIsSelectedBookCnt)
                        {
                            selectedBookCntIdx = _idx;
                        }

                        for(int i = 0; i < BookCountBtns.Count; i++)
                        {
                            if(i == _idx)
                            {
                                BookCountBtns[i].transform.GetChild(0).gameObject.SetActive(!bIsSelectedBookCnt);
                                BookCountBtns[i].transform.GetChild(1).gameObject.SetActive(bIsSelectedBookCnt);
                                BookCountBtns[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = bIsSelectedBookCnt ? Color.white : _defaultColor;
                            }
                            else
                            {
                                BookCountBtns[i].transform.GetChild(0).gameObject.SetActive(true);
                                BookCountBtns[i].transform.GetChild(1).gameObject.SetActive(false);
                                BookCountBtns[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = _defaultColor;
                            }
                        }

                        // Presets 0, 1 and 2 select the first 15, 25 or 35 entries in date order.
                        // With 18 entries and preset 1, _forCnt is 18 and every entry is selected;
                        // with 40 entries only the first 25 are.
                        int _selectCnt = _idx == 0 ? 15 : _idx == 1 ? 25 : 35;
                        int _forCnt = editDiagramList.Count <= _selectCnt ? editDiagramList.Count : _selectCnt;
                        for(int i = 0; i < editDiagramList.Count; i++)
                        {
                            DiagramDao _item = editDiagramList[i];
                            // When the preset was just turned off, bIsSelectedBookCnt is false and
                            // every entry is deselected.
                            _item.bIsSelected = bIsSelectedBookCnt && i < _forCnt;
                            _item.onChangeItem?.Invoke(_item);
                        }

                        // The count may exceed the limit here, in which case ShowSelectedCnt only
                        // warns and the selection stays.
                        ShowSelectedCnt(GetEnableBookCount());

                        // Choosing a preset clears the 'all' indicator; the item flags were
                        // already set above.
                        if(bIsAllSelected)
                        {
                            bIsAllSelected = false;
                            _pnl.btnAll.transform.GetChild(0).gameObject.SetActive(!bIsAllSelected);
                            _pnl.btnAll.transform.GetChild(1).gameObject.SetActive(bIsAllSelected);
                        }
                    });
                }

                // Any single-item change cancels the active preset. Deselecting an item while
                // 'all' is on turns the 'all' indicator off.
                _pnl.scrollRectCtrl.onChangeItem = (diagramDao) => 
                {
                    ShowSelectedCnt(GetEnableBookCount());

                    if(selectedBookCntIdx != -1)
                    {
                        selectedBookCntIdx = -1;
                        bIsSelectedBookCnt = false;
                        for(int i = 0; i < BookCountBtns.Count; i++)
                        {
                            BookCountBtns[i].transform.GetChild(0).gameObject.SetActive(true);
                            BookCountBtns[i].transform.GetChild(1).gameObject.SetActive(false);
                            BookCountBtns[i].transform.GetChild(2).GetComponent<TextMeshProUGUI>().color = _defaultColor;
                        }
                    }

                    if(!bIsAllSelected) return;

                    // A newly selected item keeps 'all' on; only a deselection breaks it.
                    if(diagramDao.bIsSelected) return;

                    bIsAllSelected = false;
                    _pnl.btnAll.transform.GetChild(0).gameObject.SetActive(!bIsAllSelected);
                    _pnl.btnAll.transform.GetChild(1).gameObject.SetActive(bIsAllSelected);
                };
            });
        }

        private void EnableSchedule()
        {
            comboBox.objSelectedItem.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Schedule";

            InitEditDiagramList();

            // Schedule order is ascending seq.
            editDiagramList.Sort((x, y) => (x.seq.CompareTo(y.seq)));

            pnlRecent.SetActive(false);
            pnlTopic.SetActive(false);
            pnlSchedule.SetActive(true);

            Lorleria.DiagramShow.DiagramListEdit.PanelSchedule _pnl = pnlSchedule.GetComponent<Lorleria.DiagramShow.DiagramListEdit.PanelSchedule>();

            bool bIsAllSelected = false;
            _pnl.btnAll.transform.GetChild(0).gameObject.SetActive(!bIsAllSelected);
            _pnl.btnAll.transform.GetChild(1).gameObject.SetActive(bIsAllSelected);

            foreach(DiagramShowItem _item in _pnl.scrollRectCtrl.itemContainer.GetComponentsInChildren<DiagramShowItem>())
            {
                _item.ClearPoolItem();
            }

            _pnl.scrollRectCtrl.SetData(editDiagramList, () => 
            {
                Debug.Log(string.Format("PanelSchedule scrollRectCtrl Complete {0}", editDiagramList.Count));

                // Same rules as the Recent handler, but without presets.
                _pnl.scrollRectCtrl.onChangeItem = (diagramDao) => 
                {
                    ShowSelectedCnt(GetEnableBookCount());

                    if(!bIsAllSelected) return;

                    if(diagramDao.bIsSelected) return;

                    bIsAllSelected = false;
                    _pnl.btnAll.transform.GetChild(0).gameObject.SetActive(!bIsAllSelected);
                    _pnl.btnAll.transform.GetChild(1).gameObject.SetActive(bIsAllSelected);
                };

                _pnl.btnAll.onClick.RemoveAllListeners();
                // Sets every entry to the toggled state and notifies each one. The count toast is
                // not shown on this path.
                _pnl.btnAll.onClick.AddListener(() => 
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

                    bIsAllSelected = !bIsAllSelected;
                    _pnl.btnAll.transform.GetChild(0).gameObject.SetActive(!bIsAllSelected);
                    _pnl.btnAll.transform.GetChild(1).gameObject.SetActive(bIsAllSelected);

                    foreach(DiagramDao item in editDiagramList)
                    {
                        item.bIsSelected = bIsAllSelected;
                        item.onChangeItem?.Invoke(item);
                    }
                });

            });
        }

        private void EnableTopic()
        {
            comboBox.objSelectedItem.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = "Topic A-Z";

            InitEditDiagramList();

            editDiagramList.Sort((x, y) => (x.topicName.CompareTo(y.topicName)));
            // The result is ordered by topicName, then by seq within a topic. It is a new list
            // assigned to the field.
            editDiagramList = editDiagramList.OrderBy(x => x.topicName).ThenBy(x => x.seq).ToList();

            List<string> _alphabetList = new List<string>();
            // Iterates a snapshot because headers are inserted into editDiagramList during the
            // loop, which would invalidate an enumerator over that list.
            List<DiagramDao> _editDiagramList = new List<DiagramDao>(editDiagramList);
            string _topicName = "";

            foreach(DiagramDao item in _editDiagramList)
            {
                // The list is grouped by topic, so the first entry of each new topic name triggers
                // exactly one header. _topicName tracks the last topic seen.
                if(item.topicName != _topicName && !item.bIsTopicType)
                {
                    DiagramDao _diagramDaoTypeT = new DiagramDao();
                    _diagramDaoTypeT.topicName = item.topicName;
                    _diagramDaoTypeT.bIsTopicType = true;

                    // The first letter of each topic, upper-cased, is collected once per letter in
                    // topic order and later labels the alphabet buttons.
                    string _upperStr = _diagramDaoTypeT.topicName.Substring(0, 1).ToUpper();
                    if(!_alphabetList.Contains(_upperStr)) _alphabetList.Add(_upperStr); 

                    // IndexOf searches the growing list, so each header lands directly before the
                    // first entry of its topic. Topics A, A, B become header A, A, A, header B, B.
                    int index = editDiagramList.IndexOf(item);
                    editDiagramList.Insert(index, _diagramDaoTypeT);

                    _topicName = item.topicName;
                }
            }

            // Clears selection on every entry, headers included, so the panel opens with nothing
            // checked.
            foreach(DiagramDao item in editDiagramList)
            {
                item.bIsSelected = false;
            }

            pnlRecent.SetActive(false);
            pnlTopic.SetActive(true);
            pnlSchedule.SetActive(false);

            Lorleria.DiagramShow.DiagramListEdit.PanelTopic _pnl = pnlTopic.GetComponent<Lorleria.DiagramShow.DiagramListEdit.PanelTopic>();

            bool bIsAllSelected = false;
            _pnl.btnAll.transform.GetChild(0).gameObject.SetActive(!bIsAllSelected);
            _pnl.btnAll.transform.GetChild(1).gameObject.SetActive(bIsAllSelected);

            foreach(DiagramShowItem _item in _pnl.scrollRectCtrl.itemContainer.GetComponentsInChildren<DiagramShowItem>())
            {
                _item.ClearPoolItem();
            }

            _pnl.scrollRectCtrl.SetData(editDiagramList, () => 
            {
                Debug.Log(string.Format("PanelSchedule scrollRectCtrl Complete {0}", editDiagramList.Count));

                _pnl.scrollRectCtrl.onChangeItem = (diagramDao) => 
                {
                    // Header rows act as checkboxes for their whole topic, and changes to single
                    // rows feed back into the header.
                    if(diagramDao.bIsTopicType)
                    {
                        if(diagramDao.bIsSelected)
                        {
                            // Counts the topic's unselected rows to test whether checking the
                            // whole topic fits. With 8 rows selected elsewhere and 5 unchecked in
                            // this topic, 13 is compared against the limit.
                            int _cnt = 0;
                            foreach(DiagramDao item in editDiagramList)
                            {
                                if(item.topicName == diagramDao.topicName && !item.bIsTopicType && !item.bIsSelected) _cnt++;
                            }

                            if(GetEnableBookCount() + _cnt > Constants.maxCntDiagramShowListEdit)
                            {
                                // Over the limit, the header is unchecked again and notified. The
                                // handler then returns before the count toast and the 'all' logic.
                                diagramDao.bIsSelected = false;
                                diagramDao.onChangeItem?.Invoke(diagramDao);

                                AppManager.Instance.PlayEffect("sound_common_sfx_error", 0.5f);
                                AppManager.Instance.ShowToastDiagramShow(LocalizeData.GetFormatString("text_check_bookcnt_02", Constants.maxCntDiagramShowListEdit));

                                return;
                            }

                            // Selects every entry with this topic name, header included, and
                            // notifies each one.
                            foreach(DiagramDao item in editDiagramList)
                            {
                                if(item.topicName == diagramDao.topicName)
                                {
                                    item.bIsSelected = true;
                                    item.onChangeItem?.Invoke(item);
                                }
                            }
                        }
                        else
                        {
                            foreach(DiagramDao item in editDiagramList)
                            {
                                if(item.topicName == diagramDao.topicName)
                                {
                                    item.bIsSelected = false;
                                    item.onChangeItem?.Invoke(item);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Unchecking a row unchecks its topic's selected header; checking a row
                        // leaves the header unchanged. The loop stops at the first selected header
                        // with that topic.
                        foreach(DiagramDao item in editDiagramList)
                        {
                            if(item.bIsTopicType && item.bIsSelected)
                            {
                                if(item.topicName == diagramDao.topicName)
                                {
                                    if(diagramDao.bIsSelected) break;

                                    item.bIsSelected = false;
                                    item.onChangeItem?.Invoke(item);
                                    break;
                                }
                            }
                        }
                    }

                    ShowSelectedCnt(GetEnableBookCount());

                    // The 'all' indicator follows the same rule as in the other modes.
                    if(!bIsAllSelected) return;

                    if(diagramDao.bIsSelected) return;

                    bIsAllSelected = false;
                    _pnl.btnAll.transform.GetChild(0).gameObject.SetActive(!bIsAllSelected);
                    _pnl.btnAll.transform.GetChild(1).gameObject.SetActive(bIsAllSelected);
                };

                _pnl.btnAll.onClick.RemoveAllListeners();
                _pnl.btnAll.onClick.AddListener(() => 
                {
                    AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

                    bIsAllSelected = !bIsAllSelected;
                    _pnl.btnAll.transform.GetChild(0).gameObject.SetActive(!bIsAllSelected);
                    _pnl.btnAll.transform.GetChild(1).gameObject.SetActive(bIsAllSelected);

                    foreach(DiagramDao item in editDiagramList)
                    {
                        item.bIsSelected = bIsAllSelected;
                        item.onChangeItem?.Invoke(item);
                    }
                });
            });

            // Every alphabet button is hidden, then one is shown per collected letter, in order.
            _pnl.alphabetButtons.ForEach(button => {
                button.gameObject.SetActive(false);
            });

            {
                // These locals shadow the class color fields inside this block. The
                // alphabet-button closures therefore use these two colors instead of the fields.
                var _index = 0;
                var _defaultColor = Extention.hexToColor("#E0E2E3");
                var _selectedColor = Extention.hexToColor("#A0A0A0");

                foreach(var alphabet in _alphabetList)
                {
                    // Copy of the running index, so each closure keeps its own button position.
                    var alphabetIdx = _index;
                    _pnl.alphabetButtons[alphabetIdx].gameObject.SetActive(true);
                    _pnl.alphabetButtons[alphabetIdx].transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = alphabet;
                    _pnl.alphabetButtons[alphabetIdx].onClick.RemoveAllListeners();
                    _pnl.alphabetButtons[alphabetIdx].onClick.AddListener(() =>
                    {
                        AppManager.Instance.PlayEffect("sound_common_button_default_in", 0.5f);

                        for (var index = 0; index < _pnl.alphabetButtons.Count; index++)
                        {
                            _pnl.alphabetButtons[index].transform.GetChild(0).GetComponent<TextMeshProUGUI>().color = index == alphabetIdx ? _selectedColor : _defaultColor;
                        }

                        // Finds the first entry whose topic starts with the letter. Headers come
                        // before their rows, so this is normally the header. It stays 0 if nothing
                        // matches.
                        var _focusIndex = 0;
                        foreach(var item in editDiagramList)
                        {
                            if (item.topicName.Substring(0, 1).ToUpper() == alphabet)
                            {
                                _focusIndex = editDiagramList.IndexOf(item);
                                break;
                            }
                        }

                        // Treats every row as 89 units tall. With 20 entries the content is 1780
                        // units; an 890-unit viewport leaves 890 scrollable, and focus index 5
                        // gives 445 / 890 = 0.5.
                        int totalCnt = editDiagramList.Count;
                        float itemRowHeight = 89f;
	    
                        float focusedItemPosition = 0.0f;
                        float focusedItemIndex = _focusIndex * itemRowHeight;
                        float wholeContentHeight = totalCnt * itemRowHeight;
	    
                        float viewportHeight = _pnl.scrollRectCtrl.scrollRect.GetComponent<RectTransform>().rect.height;
                        float maxScrollPosition = wholeContentHeight - viewportHeight;
                        focusedItemPosition = focusedItemIndex / maxScrollPosition;
	    
                        Debug.Log($"totalCnt {totalCnt} focusedItemIndex {focusedItemIndex} wholeContentHeight {wholeContentHeight}");
                        Debug.Log($"focusedItemPosition {focusedItemPosition}");

                        // The result is clamped to the range 0 to 1. When the content is shorter
                        // than the viewport, maxScrollPosition is negative, the quotient is at
                        // most zero and ends up as 0.
                        _pnl.scrollRectCtrl.scrollRect.verticalNormalizedPosition = focusedItemPosition < 0 ? 0 : 
                                                                                    focusedItemPosition > 1 ? 1 : focusedItemPosition;
                    });

                    _index++;
                }
            }
        }
    }
}
