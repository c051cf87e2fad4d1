// Quiz screen (issue 7): BookQuizDiagramScript and the quiz scripts, driven through the Player and the server replacement.
using System;
using System.IO;
using Lorleria;
using Lorleria.Http;
using UnityEngine;

namespace Lorleria.Tests
{
    public class QuizTests : AppFixture
    {
        const string Isbn = "9791100000011";

        // kid2 logs in; book 1 (read to its end) is on the device, as its download leaves it; its detail popup -> Quiz.
        void OpenQuiz() { OpenQuiz0(); Console.WriteLine(Do("tap objBtnQuiz")); }

        void OpenQuiz0()
        {
            Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.Login), Screen());
            Engine.Run(0.3f);
            Do("type inputFieldID kid2");
            Do("type inputFieldPW pass5678");
            Do("tap btnLogin");
            Assert.True(WaitFor(() => AppManager.Instance.curScreen == eScreenType.Main), Screen());
            AppManager.Instance.selectedBookItemDao = new BookItemDao { idx = 1 };
            AppManager.Instance.ShowBookDetailPopup();
            var detail = AppManager.Instance.objPopupBookDetail.GetComponentInChildren<BookDetailScript>().bookDetail;
            Assert.True(WaitFor(() => detail.daoBookData?.idx == 1), Screen());
            var book = detail.daoBookData;
            PlayerPrefs.SetString(Isbn, book.resource.version);
            PlayerPrefs.SetString("diagram_" + Isbn, book.diagram.resource.version);
            Directory.CreateDirectory(Constants.ResourcePath + Isbn);
            Directory.CreateDirectory(Constants.ResourcePath + "diagram/" + Isbn);
            Engine.Run(0.3f);
        }

        // The path of the active object whose text is TEXT (its own line in `screen`), or of its parent (the button it labels).
        string PathOf(string text, bool parent = true, string under = "")
        {
            foreach (var line in Screen().Split('\n'))
            {
                var t = line.Trim();
                int q = t.IndexOf("  \"" + text + "\"", StringComparison.Ordinal);
                if (q < 0 || !t.Contains(under)) continue;
                var path = t.Substring(0, q);
                return parent ? path.Substring(0, path.LastIndexOf('/')) : path;
            }
            return null;
        }

        bool Shows(string text) => Screen().Contains("\"" + text + "\"");

        static readonly System.Collections.Generic.Dictionary<string, string> Meaning = new System.Collections.Generic.Dictionary<string, string>
        {
            ["a small insect that makes honey"] = "bee", ["the part of a plant with colorful petals"] = "flower", ["a sweet food that bees make"] = "honey",
            ["the color of a strawberry"] = "red", ["to stop sleeping"] = "wake"
        };

        ResponseDao Post(string url, RequestDao dao)
        {
            ResponseDao got = null;
            dao.accessKey = RequestManager.Instance.responseLoginDao.account.accessKey;
            RequestManager.Instance.doPost(url, dao, (r, d) => got = d, null);
            Assert.True(WaitFor(() => got != null), url);
            return got;
        }

        // Answers, as the app sends them, every word of the book's word questions but one, so each asks one word.
        void SeedWords(int book)
        {
            var run = Post(Constants.urlBookStemQuizStart, new RequestDao { bookIndex = book }).quiz.quizIndex;
            foreach (var q in Post(Constants.urlBookStemQuiz, new RequestDao { bookIndex = book }).quiz.questionList)
                if (q.type == "VocabularyP")
                    foreach (var item in q.itemList.GetRange(1, q.itemList.Count - 1))
                        Post(Constants.urlBookStemQuizAnswer, new RequestDao { quiz = new RequestBookQuizDao { quizIndex = run, questionIndex = q.idx, itemIndex = item.idx, value = item.word } });
        }

        bool Locked()
        {
            var quiz = AppManager.Instance.GetUIView(eScreenType.BookQuizDiagram).GetComponentInChildren<BookQuizDiagramScript>();
            foreach (var c in quiz.GetComponentsInChildren<MonoBehaviour>())
            {
                var f = c.GetType().GetField("bIsLockInput", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (f != null && (bool)f.GetValue(c)) return true;
            }
            return false;
        }

        void Dump(string tag)
        {
            Console.WriteLine("=====" + tag);
            Console.WriteLine(string.Join("\n", Array.FindAll(Screen().Split('\n'), l => l.Contains("\"") || l.Contains("[button") || l.Contains("BookQuizDiagramScript/") && l.Split('/').Length < 7)));
        }

        T Quiz<T>() where T : Component => AppManager.Instance.GetUIView(eScreenType.BookQuizDiagram).GetComponentInChildren<T>();

        // The path `screen` prints for an object (same-named siblings get #2, #3...).
        static string PathTo(Component c)
        {
            var path = "";
            for (var t = c.transform; t != null; t = t.parent)
            {
                var sibs = t.parent == null ? null : t.parent;
                int k = 0;
                if (sibs != null) for (int i = 0; i < sibs.childCount && sibs.GetChild(i) != t; i++) if (sibs.GetChild(i).name == t.name) k++;
                path = t.name + (k > 0 ? "#" + (k + 1) : "") + (path == "" ? "" : "/" + path);
            }
            return path;
        }

        string TapNext()
        {
            Assert.True(WaitFor(() => Screen().Contains("BookQuizDiagramScript/btnNext  [button]"), 15), Screen());
            return Do("tap BookQuizDiagramScript/btnNext");
        }

        void TapLetters(string word)
        {
            foreach (var ch in word)
            {
                Assert.True(WaitFor(() => !Locked(), 10), Screen());
                var item = Quiz<WordBank>().words.Find(w => w.gameObject.activeSelf && w.bIsActive && w.strWord == ch.ToString());
                Assert.Equal("", Do("tap " + PathTo(item)));
            }
        }

        [Fact]
        public void Scratch()
        {
            OpenQuiz0();
            SeedWords(1);
            Console.WriteLine(Do("tap objBtnQuiz"));
            Assert.True(WaitFor(() => Shows("Vocabulary") && !Locked(), 10), Screen());
            // B
            Assert.True(WaitFor(() => !Locked(), 10), Screen());
            Console.WriteLine(Do("tap " + PathOf("bee", true, "wordBank/lines_")));
            Console.WriteLine(Do("tap items_0/textBox"));
            Console.WriteLine(TapNext());
            foreach (var cat in new[] { "C", "D" })
            {
                Assert.True(WaitFor(() => Quiz<Diagram.QuizVocabularySelect>() != null && Quiz<Diagram.QuizVocabularySelect>().items[0].btnItem.interactable, 10), Screen());
                Engine.Run(0.5f);
                Dump(cat);
                var sel = Quiz<Diagram.QuizVocabularySelect>();
                Console.WriteLine(Do("tap " + PathTo(sel.items.Find(i => !i.bIsCorrect).btnItem)));
                Engine.Run(0.3f);
                Dump(cat + " wrong");
                Assert.True(WaitFor(() => sel.items[0].btnItem.interactable, 5));
                Console.WriteLine(Do("tap " + PathTo(sel.items.Find(i => i.bIsCorrect).btnItem)));
                Console.WriteLine(TapNext());
            }
            // E
            Assert.True(WaitFor(() => Shows("Type the word.") && !Locked(), 10), Screen());
            Dump("E");
            TapLetters("ebe");
            Engine.Run(0.2f);
            Dump("E wrong 1");
            Engine.Run(1.2f);
            TapLetters("eeb");
            Engine.Run(1.5f);
            Dump("E wrong 2");
            Console.WriteLine(TapNext());
            // F
            Assert.True(WaitFor(() => Shows("Listen and choose the word.") && !Locked(), 15), Screen());
            Dump("F");
            var snd = Quiz<Diagram.QuizVocabularySound>();
            Console.WriteLine(Do("tap " + PathTo(snd.sentences.Find(i => !i.bIsCorrect && i.gameObject.activeSelf).imgBg)));
            Engine.Run(2.5f);
            Dump("F wrong");
            Console.WriteLine(Do("tap " + PathTo(snd.sentences.Find(i => i.bIsCorrect).imgBg)));
            Console.WriteLine(TapNext());
            // S
            Assert.True(WaitFor(() => Shows("Spell the word you hear.") && !Locked(), 10), Screen());
            Dump("S");
            TapLetters("wake");
            Console.WriteLine(TapNext());
            // Comprehension
            Assert.True(WaitFor(() => Shows("What does the bee make?"), 10), Screen());
            Engine.Run(1.5f);
            Dump("Comp");
            Console.WriteLine(Do("tap " + PathOf("Milk", true) + "/imgBg"));
            Engine.Run(2.5f);
            Dump("Comp wrong");
            Console.WriteLine(Do("tap " + PathOf("Honey", true) + "/imgBg"));
            Console.WriteLine(TapNext());
            // TrueFalse
            Assert.True(WaitFor(() => Shows("The bee flies to a blue flower."), 10), Screen());
            Engine.Run(0.5f);
            Dump("TF");
            Console.WriteLine(Do("tap itemTrue/imgBg"));
            Engine.Run(2f);
            Console.WriteLine(Do("tap itemFalse/imgBg"));
            Console.WriteLine(TapNext());
            // Ordering
            Assert.True(WaitFor(() => Shows("Put the sentences in order.") && !Locked(), 10), Screen());
            Dump("Ord");
            var order = new[] { "The bee wakes up.", "The bee flies to a red flower.", "The bee makes honey." };
            for (int i = 0; i < 3; i++)
            {
                Assert.True(WaitFor(() => !Locked(), 10), Screen());
                Console.WriteLine(Do("tap " + PathOf(order[i], true, "tfContentsItem")));
                Console.WriteLine(Do("tap tfContentsBox/child_" + i));
            }
            Console.WriteLine(TapNext());
            Engine.Run(3f);
            Dump("Result");
            var fr = Quiz<BookQuizDiagramScript>().GetComponentInChildren<Lorleria.Main.FrameResult>(true);
            Console.WriteLine("FR " + (fr == null ? "null" : PathTo(fr) + " " + fr.gameObject.activeSelf + " " + fr.gameObject.activeInHierarchy));
        }
    }
}
