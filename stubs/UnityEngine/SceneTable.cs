// Stand-in for what the app's Unity scene and prefabs hold: the fixed number of objects in inspector lists/arrays
// that the code indexes ("Script.field" = count). Every other list or array stays as the code leaves it.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        [ModuleInitializer]
        internal static void SceneTable()
        {
            // BookQuizDiagramScript's series-complete and like-book popups: Labels[0..1], Buttons[0..1]
            FillCounts["UIPopupContainer.Labels"] = 2;
            FillCounts["UIPopupContainer.Buttons"] = 2;
            // SelectTopics: a topic item in its content, the item prefab holds one; Search's topic prefab too
            FillCounts["frameTopics.tfContent"] = 1;
            FillCounts["frameTopics.prefabTopicItem"] = 1;
            FillCounts["FrameTopics.prefabTopicItem"] = 1;
            // Main (MainScriptNewVersion): week books indexed without a bound check; explore-more cards
            FillCounts["FrameWeekMore.books"] = 5;
            FillCounts["FrameExploreMore.books"] = 4;
            // Setting: mobile-data status icons (ready, code asked, no parent)
            FillCounts["SettingScript.spritesStatus"] = 3;
            // Setting: the mobile-data switch sits in its row; the parent-code panel (saved hidden) holds its texts, code field and buttons
            FillParents["SettingScript.uiToggleLte"] = "objLteOnOff";
            FillHidden.Add("SettingScript.objPanelLteOnOff");
            foreach (var f in new[] { "objInputField", "objTextLine01", "objTextLine02", "objTextLine03", "textDownloadStatus", "imgDownloadStatus", "objEmptySpace",
                "objBtnCloseLte", "objBtnCancel", "objBtnParentsCheck", "objBtnAuthNumberRetry", "objBtnAuthNumberConfirm", "objBtnParentsConfirmFail" })
                FillParents["SettingScript." + f] = "objPanelLteOnOff";
            foreach (var f in new[] { "inputFieldConfirmNum", "textInputField", "textPlaceholder", "objBtnInputFieldClear" }) FillParents["SettingScript." + f] = "objInputField";
            for (int i = 1; i <= 3; i++) FillParents["SettingScript.textLine0" + i] = "objTextLine0" + i;
            // Search: course icon of a series group (Pogo, Bullfrog)
            FillCounts["SeriesGroupItem.SpritesCourse"] = 2;
            // Course and Collection: a tab per course (Pogo, Bullfrog), Course sub-tabs Before / Continue / Complete / My Favorite,
            // one name / total / current text per tab, My Diagram button sprites (some completed, none)
            FillCounts["frameTabBtn.tabBtns"] = 2;
            FillCounts["frameTabBtnSorting.tabBtns"] = 4;
            FillCounts["TabBtn.textBtn"] = 1;
            FillCounts["TabBtn.textTotalCnt"] = 1;
            FillCounts["TabBtn.textCurrentCnt"] = 1;
            FillCounts["CourseScript._spritesBtnDiagram"] = 2;
            // Course: the My Diagram / My Vocabulary panels, My Diagram's list and settings popups are saved hidden
            foreach (var k in new[] { "CourseScript.objMyDiagram", "CourseScript.objMyVoca", "DiagramScript.popupDiagramShowList", "DiagramScript.objPopupSetting" }) FillHidden.Add(k);
            // My Diagram list edit: the sort combo's items (Recent, Topic A-Z, Schedule), the Topic panel's A-Z buttons
            FillCounts["comboBox.items"] = 3;
            FillCounts["PanelTopic.alphabetButtons"] = 26;
            // Course book card: read count, read time and topic sit in boxes the code hides; Collection: a series' current / total box
            foreach (var k in new[] { "BookItem.textReadCnt", "BookItem.readTime", "BookItem.textTopic", "SeriesItem.textCurrentCnt" }) Boxed.Add(k);
            // Diagram: word bank lines[0..1]; a sentence box's lines (without layout widths each word takes a line)
            FillCounts["WordBank.lines"] = 2;
            FillCounts["DiagramSentenceBox.lines"] = 8;
            // Match diagram: two example cards, the pairs shown at the end, feedback backgrounds (right, wrong, gray)
            FillCounts["ExampleCard.matchItems"] = 2;
            FillCounts["MatchSetObject.setItems"] = 3;
            FillCounts["DiagramMatchItem._spritesBg"] = 3;
            // Diagram settings popup: language buttons (EN, KR, EN/KR), audio buttons (auto, manual)
            FillCounts["PopupDiagramSetting.languageBtns"] = 3;
            FillCounts["PopupDiagramSetting.audioTypeBtns"] = 2;
            // Diagram: links the code sets at run time (0 = left empty)
            FillCounts["WordBank.selectedWordItem"] = 0;
            FillCounts["DiagramObject.selectedTextBox"] = 0;
            FillCounts["DiagramObject.sentenceBoxGrps"] = 0;
            FillCounts["DiagramTextBox.connectedSentenceBox"] = 0;
            FillCounts["DiagramTextBox.linkVocaItem"] = 0;
            FillCounts["ExampleCard.linkAnswerItem"] = 0;
            FillCounts["DiagramMatchObject.btnNextSubDiagram"] = 0;
            // Diagram: a sentence's words sit in its contents (hidden for the answer sentence); the Korean sub-box and the match's
            // sound boxes are saved hidden (shown while a word is read), each label inside its box
            FillParents["DiagramSentenceBox.lines"] = "tfContents";
            foreach (var k in new[] { "DiagramTextBox.objSubLocaleBox", "SoundBox.objSubLocaleBox", "QuestionCard.soundBox", "ExampleCard.soundBox" }) FillHidden.Add(k);
            FillParents["DiagramTextBox.textSubLocaleWord"] = "objSubLocaleBox";
            FillParents["SoundBox.textSubLocaleWord"] = "objSubLocaleBox";
            // Ebook viewer: the two PC page objects (Awake takes [0], [1] as its first/second page); the word action box is made from
            // its prefab (saved hidden) at run time; the quiz button's guide is saved hidden
            FillCounts["EbookViewerScript.pcPageObjs"] = 2;
            foreach (var k in new[] { "EbookViewerScript.goWordSaveSoundBox", "EbookViewerScript.firstPageObj", "EbookViewerScript.secondPageObj" }) FillCounts[k] = 0;
            FillHidden.Add("EbookViewerScript.prefabWordSaveSoundBox");
            FillHidden.Add("QuizDiagramBtn.objGuideQuizDiagram");
            // a page object's two-page images sit in its horizontal layout, the one-page (portrait / zoomed) images in its vertical one
            foreach (var f in new[] { "imgPage01", "imgPage02", "imgPageLandscapeMode01", "imgPageLandscapeMode02" }) FillParents["EbookPageObject." + f] = "objHorizonMode";
            foreach (var f in new[] { "imgVerticalPage01", "imgVerticalPage02", "scrollRect", "imgPagePortraiteMode" }) FillParents["EbookPageObject." + f] = "objVerticalMode";
            // Quiz (BookQuizDiagramScript): the intros' "N Questions" labels; a step per VocabularyP question (book 1 has 6), each with
            // sprites by VocaProgress (3); answer slots: fill-in sentences 4 (all must be filled), match 6 (items[2..5] hidden per page), select / sound examples 4,
            // comprehension sentences 4 (A..D), typing a box per letter (past the last one is read too); the sound button's 2 sprites;
            // ordering: 3 boxes and 3 sentences (children of its two containers)
            FillCounts["BookQuizDiagramScript.introQuestionsInfo"] = 2;
            FillCounts["LayoutVocaStep.VocaStepInfos"] = 6;
            FillCounts["VocaStepInfo._spritesPicture"] = 3;
            FillCounts["VocaStepInfo._spritesTyping"] = 3;
            FillCounts["VocaStepInfo._spritesListening"] = 3;
            FillCounts["VocaStepInfo._spritesSpeaking"] = 3;
            FillCounts["QuizVocabulary.items"] = 4;
            FillCounts["QuizVocabularyMatch.items"] = 6;
            FillCounts["QuizVocabularySelect.items"] = 4;
            FillCounts["QuizVocabularySound.sentences"] = 4;
            FillCounts["QuizComprehension.sentences"] = 4;
            FillCounts["QuizVocabularyTyping.items"] = 12;
            FillCounts["QuizVocabularySound.spritesSoundBtn"] = 2;
            FillCounts["QuizOrdering.tfContentsBox"] = 3;
            FillCounts["QuizOrdering.tfContentsItem"] = 3;
            // Quiz: comprehension / sound examples sit in the container the code shuffles (and hides for true/false);
            // a text box's sound label sits in its fill mask (shown while the word is read)
            FillParents["QuizComprehension.sentences"] = "tfContents";
            FillParents["QuizVocabularySound.sentences"] = "tfContents";
            FillParents["DiagramTextBox.textSoundWord"] = "imgMaskSound";
            FillParents["QuizOrderingBox.textSoundWord"] = "imgMaskSound";
            // Quiz typing: the answer box sits in the layout shown for the answer; the retry button is hidden until a second wrong word
            FillParents["QuizVocabularyTyping.correctTextBox"] = "objLayoutCorrect";
            FillHidden.Add("QuizVocabularyTyping.btnRetryQuiz");
            // Quiz screen's popups (like the book, diagram settings) are saved hidden
            FillHidden.Add("BookQuizDiagramScript.objPopupLikeBook");
            FillHidden.Add("BookQuizDiagramScript.objPopupSetting");
            // Result (quiz and ebook): each reward text sits in a box the code shows or hides
            foreach (var k in new[] { "FrameResult.textRewardStar", "FrameResult.textRewardTrophy", "FrameResult.textRewardStarMission", "FrameResult.textRewardTrophyMission" }) Boxed.Add(k);
            // Quiz: the quiz and diagram areas sit in the container hidden for the result
            FillParents["BookQuizDiagramScript.targetQuiz"] = "objQuizDiagramContainer";
            FillParents["BookQuizDiagramScript.targetDiagram"] = "objQuizDiagramContainer";
            FillParents["BookQuizDiagramScript.targetDiagramMatch"] = "objQuizDiagramContainer";
            FillParents["BookQuizDiagramScript.layoutVocaStep"] = "objQuizDiagramContainer";
            FillParents["BookQuizDiagramScript.introQuestionsInfo"] = "objQuizIntro,objQuizIntroComplete";
            FillParents["BookQuizDiagramScript.textQuizNo"] = "objQuizNo";
            FillParents["BookQuizDiagramScript.textQuizTotalCnt"] = "objQuizNo";
            // Quiz: links the code sets at run time (the shared word bank and next button, the selected box)
            FillCounts["QuizObject.wordBank"] = 0;
            FillCounts["QuizVocabulary.wordBank"] = 0;
            FillCounts["QuizVocabulary.selectedTextBox"] = 0;
            FillCounts["QuizVocabularyMatch.wordBank"] = 0;
            FillCounts["QuizVocabularyTyping.wordBank"] = 0;
            FillCounts["QuizObject.btnNextSubDiagram"] = 0;
            FillCounts["QuizVocabularyMatch.btnNextSubDiagram"] = 0;
            FillCounts["QuizVocabularySelect.btnNextSubDiagram"] = 0;
            FillCounts["QuizVocabularyTyping.btnNextSubDiagram"] = 0;
            FillCounts["QuizVocabularySound.btnNextSubDiagram"] = 0;
            FillCounts["QuizVocabularyMatch.selectedTextBox"] = 0;
            FillCounts["QuizOrdering.selectedOrderingItem"] = 0;
            FillCounts["QuizOrdering.selectedOrderingBox"] = 0;
            FillCounts["QuizVocabularyTypingItem.linkWordBankItem"] = 0;
        }
    }
}
