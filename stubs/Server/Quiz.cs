// Part of the server replacement (stand-in for the Lorleria backend): a book's quiz (data/quizzes.json), its sessions and
// the answers kept per user; question pictures and sounds are the generated files under files/image/ and files/audio/.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Lorleria.Server
{
    /// <summary>One quiz or diagram session of a user on a book (quizIndex / studyIndex = idx).</summary>
    public partial class Study
    {
        public int idx, book;
        public bool quiz, ended;
        public DateTime start = DateTime.Now, end;
        public int studySec;
        public List<StudyAnswer> answers = new List<StudyAnswer>();
    }

    public partial class StudyAnswer
    {
        public int question, item, wrongCount, studySec;
        public string value;
    }

    public partial class State
    {
        public List<Study> runs = new List<Study>();
        public Study OpenStudy(bool quiz, int idx) => runs.FirstOrDefault(r => r.quiz == quiz && r.idx == idx && idx != 0 && !r.ended);
    }

    public class QuizData
    {
        public Dictionary<string, string> directions = new Dictionary<string, string>();
        public Dictionary<int, QuizBook> books = new Dictionary<int, QuizBook>();
    }

    public class QuizBook
    {
        public Dictionary<string, string> words = new Dictionary<string, string>();
        public List<QuizQuestion> questions = new List<QuizQuestion>();
    }

    public class QuizQuestion
    {
        public string type, category = "", question = "";
        public List<string> items = new List<string>();
        public JToken answer;
        public bool Words => type == "Vocabulary" || type == "VocabularyP";
    }

    public partial class LorleriaServer
    {
        QuizData quizzes;

        QuizBook QuizOf(Book b) =>
            quizzes.books.TryGetValue(b.idx, out var q) && q.questions.Count > 0 ? q : throw new ApiError("050001", "This book has no quiz.");

        static int QuestionId(Book b, int n) => b.idx * 100 + n + 1;
        static int ItemId(int question, int i) => question * 10 + i + 1;

        /// <summary>Done when every word item was answered (word types) or once answered (the others).</summary>
        static bool Answered(QuizQuestion q, int id, Study run) =>
            run != null && (q.Words ? Enumerable.Range(0, q.items.Count).All(i => run.answers.Any(a => a.question == id && a.item == ItemId(id, i)))
                : run.answers.Any(a => a.question == id));

        JObject QuestionJson(Book b, QuizBook qb, int n, Study run)
        {
            var q = qb.questions[n];
            int id = QuestionId(b, n);
            var texts = q.type == "TrueFalse" ? new List<string> { "True", "False" } : q.items;
            var items = texts.Select((t, i) =>
            {
                bool right = q.type == "TrueFalse" ? (bool)q.answer == (i == 0) : q.type == "Comprehension Check" && (int)q.answer == i + 1;
                var o = new JObject
                {
                    ["idx"] = ItemId(id, i), ["num"] = i + 1, ["word"] = "", ["meaning"] = "", ["image"] = "", ["sentence"] = t, ["answer"] = right ? "Y" : "N",
                    ["audio"] = Url("files/audio/quiz/" + id + "-" + (i + 1) + ".mp3")
                };
                if (q.Words)
                {
                    var meaning = qb.words.TryGetValue(t, out var m) ? m : "";
                    o["word"] = t; o["meaning"] = meaning;
                    o["sentence"] = q.type == "Vocabulary" ? "^" + t + "^ " + meaning : "";
                    o["image"] = Url("files/image/quiz/" + Uri.EscapeDataString(t) + ".png");
                    o["audio"] = Url("files/audio/quiz/" + Uri.EscapeDataString(t) + ".mp3");
                }
                return o;
            }).ToList();
            var done = Answered(q, id, run) || run == null ? new HashSet<int>() : run.answers.Where(a => a.question == id).Select(a => a.item).ToHashSet();
            var key = q.type == "VocabularyP" ? q.category : q.type;
            return new JObject
            {
                ["idx"] = id, ["seq"] = n + 1, ["type"] = q.type, ["category"] = q.category ?? "",
                ["direction"] = quizzes.directions.TryGetValue(key, out var d) ? d : "", ["directionAudio"] = Url("files/audio/quiz/direction-" + Uri.EscapeDataString(key) + ".mp3"),
                ["question"] = q.question ?? "", ["questionAudio"] = q.question == "" ? "" : Url("files/audio/quiz/" + id + ".mp3"),
                ["itemList"] = new JArray(items), ["answerList"] = new JArray(items.Where(i => done.Contains((int)i["idx"])).Select(i => i.DeepClone())),
                ["wrongList"] = new JArray()
            };
        }

        /// <summary>The book's quiz with the user's session: quizIndex (0 = none open) and the first question not yet done (1-based).</summary>
        JObject QuizJson(Book b, Study run)
        {
            var qb = QuizOf(b);
            int next = Enumerable.Range(0, qb.questions.Count).FirstOrDefault(n => !Answered(qb.questions[n], QuestionId(b, n), run), qb.questions.Count - 1);
            return new JObject
            {
                ["quizIndex"] = run?.idx ?? 0, ["lastQuestionNum"] = next + 1,
                ["questionList"] = new JArray(qb.questions.Select((q, n) => QuestionJson(b, qb, n, run)))
            };
        }

        void MapQuiz()
        {
            quizzes = Load<QuizData>("quizzes.json") ?? new QuizData();

            Map("urlBookStemQuiz", (req, u) =>
            {
                var b = OwnedBook(u, Int(req, "bookIndex") ?? 0);
                return new { quiz = QuizJson(b, u.State.runs.LastOrDefault(r => r.quiz && r.book == b.idx && !r.ended)) };
            });

            Map("urlBookStemQuizStart", (req, u) =>
            {
                var b = OwnedBook(u, Int(req, "bookIndex") ?? 0);
                QuizOf(b);
                foreach (var r in u.State.runs.Where(r => r.quiz && r.book == b.idx && !r.ended)) { r.ended = true; r.end = DateTime.Now; }
                var run = new Study { idx = NextId(), book = b.idx, quiz = true };
                u.State.runs.Add(run);
                return new { quiz = new { quizIndex = run.idx, lastQuestionNum = 1 } };
            });

            Map("urlBookStemQuizAnswer", (req, u) =>
            {
                var q = req["quiz"];
                var run = u.State.OpenStudy(true, Int(q, "quizIndex") ?? 0) ?? throw new ApiError("050002", "This quiz was not started.");
                var b = FindBook(run.book);
                int question = Int(q, "questionIndex") ?? 0, item = Int(q, "itemIndex") ?? 0;
                int n = Enumerable.Range(0, QuizOf(b).questions.Count).FirstOrDefault(i => QuestionId(b, i) == question, -1);
                if (n < 0) throw new ApiError("050003", "This question is not in the quiz.");
                var qq = QuizOf(b).questions[n];
                if (item != 0 && (!qq.Words || item < ItemId(question, 0) || item > ItemId(question, qq.items.Count - 1)))
                    throw new ApiError("050003", "This item is not in the question.");
                run.answers.Add(new StudyAnswer
                {
                    question = question, item = item, wrongCount = Math.Max(0, Int(q, "wrongCount") ?? 0), value = Str(q, "value") ?? "",
                    studySec = Math.Max(0, Int(q, "studySec") ?? 0)
                });
                return new { };
            });

            Map("urlBookStemQuizEnd", (req, u) =>
            {
                var run = u.State.OpenStudy(true, Int(req, "quiz", "quizIndex") ?? 0) ?? throw new ApiError("050002", "This quiz was not started.");
                run.ended = true;
                run.end = DateTime.Now;
                run.studySec = (int)(run.end - run.start).TotalSeconds;
                var b = FindBook(run.book);
                var s = u.State.Book(b.idx);
                s.quizDone = true;
                Advance(u, b, s);
                return new { };
            });
        }
    }
}
