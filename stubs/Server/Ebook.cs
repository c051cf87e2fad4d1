// Part of the server replacement (stand-in for the Lorleria backend): the ebook viewer (start, page in/out, end, result),
// the vocabulary saved while reading (add, remove, my vocabulary, a book's words) and the study progress they move.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Lorleria.Server
{
    public partial class BookState
    {
        public int readIndex;                        // the current reading (0 = none yet); urlBookEnd closes it
        public int lastReadIndex;                    // the reading before it: a page turn of it may still be on its way
        public List<int> sessionPages = new List<int>();   // pages read in the current reading (readPages: ever read)
        public bool readEnded, quizDone, diagramDone, justCompleted;
        public int rewardStar, rewardTrophy, missionStar, missionTrophy;
    }

    public partial class State
    {
        public Dictionary<int, int> pageIds = new Dictionary<int, int>();   // page-in id -> 0-based page
    }

    public partial class LorleriaServer
    {
        Dictionary<int, List<string>> translations;

        partial void MapStudy()
        {
            translations = Load<Dictionary<int, List<string>>>("ebook.json") ?? new Dictionary<int, List<string>>();
            MapEbook();
            MapQuiz();
            MapDiagram();
        }

        static string Clean(string w) => w.Trim('.', ',', '!', '?', '"', '\'', ':', ';');
        static JToken Get(JToken t, params string[] path)
        {
            foreach (var p in path) t = (t as JObject)?[p];
            return t;
        }
        static int? Int(JToken t, params string[] path) => (int?)Get(t, path);
        static string Str(JToken t, params string[] path) => (string)Get(t, path);
        static List<int> Ints(JToken t, params string[] path) => ((Get(t, path) as JArray) ?? new JArray()).Select(i => (int)i).ToList();
        static bool Reached(BookState s, string status) => string.CompareOrdinal(s.status, status) >= 0;

        Book OwnedBook(User u, int idx)
        {
            var b = FindBook(idx);
            if (Use(u, b) != 1) throw new ApiError("020003", "This book is not in your course.");
            return b;
        }

        /// <summary>Moves the book's status forward (read, quiz, diagram done: "2", "3", "4"); on completion gives the rewards
        /// once (quiz questions right at the first try, a faultless diagram, the week's mission).</summary>
        void Advance(User u, Book b, BookState s)
        {
            bool read = s.readCount > 0 || Reached(s, "2"), quizOk = s.quizDone || Reached(s, "3");
            var to = !read ? s.status : !quizOk ? "2" : !s.diagramDone ? "3" : "4";
            if (Reached(s, to)) return;
            s.status = to;
            if (to != "4") return;
            s.justCompleted = true;
            var quiz = u.State.runs.LastOrDefault(r => r.quiz && r.ended && r.book == b.idx);
            var diagram = u.State.runs.LastOrDefault(r => !r.quiz && r.ended && r.book == b.idx);
            s.rewardStar = quiz?.answers.GroupBy(a => a.question).Count(g => g.All(a => a.wrongCount == 0)) ?? 0;
            s.rewardTrophy = diagram != null && diagram.answers.All(a => a.wrongCount == 0) ? 1 : 0;
            var week = WeekBooks(u).ToList();
            if (week.Contains(b) && week.All(x => StateOf(u, x).Complete == 1))
            {
                s.missionStar = App.missionStar * week.Count;
                s.missionTrophy = 1;
            }
            u.State.star += s.rewardStar + s.missionStar;
            u.State.trophy += s.rewardTrophy + s.missionTrophy;
        }

        (Book b, BookState s) Reading(User u, JToken read)
        {
            int idx = Int(read, "readIndex") ?? 0;
            var kv = u.State.books.FirstOrDefault(x => idx != 0 && (x.Value.readIndex == idx || x.Value.lastReadIndex == idx));
            if (kv.Value == null) throw new ApiError("030001", "This reading was not started.");
            return (FindBook(kv.Key), kv.Value);
        }

        // Word and sentence boxes of each page: the words laid out in lines over the page (fractions of the image),
        // timed as the page audio says (LorleriaServer.WordSpan).
        JObject Overlay(Book b)
        {
            var pages = new JArray();
            for (int p = 0; p < b.pages.Count; p++)
            {
                var words = Words(b.pages[p]);
                var list = new List<JObject>();
                double x = 0.08, y = 0.72;
                for (int i = 0; i < words.Length; i++)
                {
                    double w = 0.03 * words[i].Length;
                    if (x + w > 0.92) { x = 0.08; y += 0.1; }
                    var (start, end) = WordSpan(i);
                    list.Add(new JObject
                    {
                        ["word"] = Clean(words[i]), ["startTime"] = start, ["endTime"] = end,
                        ["rect"] = new JObject { ["left"] = Math.Round(x, 3), ["top"] = Math.Round(y, 3), ["width"] = Math.Round(w, 3), ["height"] = 0.07 }
                    });
                    x += w + 0.02;
                }
                var sentences = new JArray();
                for (int i = 0, first = 0; i < words.Length; i++)
                    if (i == words.Length - 1 || ".!?".Contains(words[i][^1]))
                    {
                        sentences.Add(new JObject
                        {
                            ["sentence"] = string.Join(" ", words[first..(i + 1)]), ["startTime"] = WordSpan(first).start, ["endTime"] = WordSpan(i).end,
                            ["wordList"] = new JArray(list.Skip(first).Take(i + 1 - first).Select(o => o.DeepClone()))
                        });
                        first = i + 1;
                    }
                pages.Add(new JObject { ["pageNumber"] = p, ["overlayType"] = "word", ["wordList"] = new JArray(list), ["sentenceList"] = sentences });
            }
            return new JObject { ["overlayType"] = "word", ["pageList"] = pages };
        }

        JObject Translate(Book b)
        {
            var lines = translations.TryGetValue(b.idx, out var t) ? t : new List<string>();
            return new JObject
            {
                ["bookIdx"] = b.idx, ["title"] = b.title,
                ["pageList"] = new JArray(lines.Take(b.pages.Count).Select((line, p) => new JObject
                {
                    ["pageNumber"] = p,
                    // the teacher's script: the page text, then its translation (the viewer shows pages with more than one line)
                    ["translateList"] = new JArray(new[] { b.pages[p], line }.Select(text =>
                        new JObject { ["translate"] = text, ["startTime"] = 0.25, ["endTime"] = PageSeconds(b.pages[p]) - 0.25 }))
                }))
            };
        }

        JObject WordJson(Word w)
        {
            var b = Books.FirstOrDefault(x => x.idx == w.bookIndex);
            return new JObject
            {
                ["idx"] = w.idx, ["bookIndex"] = w.bookIndex, ["wordNum"] = w.wordNum, ["word"] = w.word, ["bookName"] = b?.title ?? "",
                ["topicName"] = b == null ? "" : TopicOf(b).name, ["inputDate"] = Day(w.inputDate, "yyyy.MM.dd")
            };
        }

        void MapEbook()
        {
            // Opens the book: resumes the current reading, or starts a new one once the last was finished.
            Map("urlBookStart", (req, u) =>
            {
                var b = OwnedBook(u, Int(req, "book", "idx") ?? 0);
                var s = u.State.Book(b.idx);
                if (s.readIndex == 0 || s.readEnded)
                {
                    bool fresh = s.readEnded || Reached(s, "2");
                    s.sessionPages = fresh ? new List<int>() : s.readPages.ToList();
                    if (fresh) s.lastPage = 0;
                    s.lastReadIndex = s.readIndex;
                    s.readIndex = NextId();
                    s.readEnded = false;
                }
                if (s.status == "0") s.status = "1";
                s.firstRead ??= DateTime.Now;
                s.lastRead = DateTime.Now;
                var mine = u.State.words.Where(w => w.bookIndex == b.idx).GroupBy(w => w.pageNum).OrderBy(g => g.Key);
                return new
                {
                    read = new JObject
                    {
                        ["readIndex"] = s.readIndex, ["lastPage"] = Math.Min(s.lastPage, Math.Max(0, b.pages.Count - 1)),
                        ["readPageList"] = new JArray(s.sessionPages.Distinct().OrderBy(p => p)), ["pageIndexList"] = new JArray(), ["status"] = s.status
                    },
                    overlay = Overlay(b),
                    translate = Translate(b),
                    vocabulary = new JObject
                    {
                        ["pageList"] = new JArray(mine.Select(g => new JObject { ["pageNumber"] = g.Key, ["wordList"] = new JArray(g.Select(WordJson)) }))
                    }
                };
            });

            // Page turn: the pages shown now get ids (pageIndexList, same order); the page left adds its reading seconds.
            Map("urlBookRead", (req, u) =>
            {
                var (b, s) = Reading(u, req["read"]);
                // a page past the end is left out
                var pageIn = Ints(req, "read", "pageIn", "pageNumberList").Where(p => p >= 0 && p < b.pages.Count).ToList();
                if (pageIn.Count == 0) throw new ApiError("030002", "This page is not in the book.");
                var outIds = Ints(req, "read", "pageOut", "pageOutList");
                if (outIds.Any(id => u.State.pageIds.ContainsKey(id)))
                    s.readSec += Math.Max(0, Int(req, "read", "pageOut", "readSec") ?? 0);
                foreach (var id in outIds) u.State.pageIds.Remove(id);
                var ids = new JArray();
                foreach (var p in pageIn)
                {
                    if (!s.readPages.Contains(p)) s.readPages.Add(p);
                    if (!s.sessionPages.Contains(p)) s.sessionPages.Add(p);
                    var id = NextId();
                    u.State.pageIds[id] = p;
                    ids.Add(id);
                }
                s.lastPage = pageIn[0];
                s.lastRead = DateTime.Now;
                return new { read = new JObject { ["pageIndexList"] = ids } };
            });

            Map("urlBookEnd", (req, u) =>
            {
                var (b, s) = Reading(u, req["read"]);
                if (s.sessionPages.Distinct().Count() < b.pages.Count) throw new ApiError("030003", "Please read every page first.");
                if (!s.readEnded) { s.readEnded = true; s.readCount++; }
                Advance(u, b, s);
                return new { };
            });

            Map("urlBookResult", (req, u) =>
            {
                var b = FindBook(Int(req, "book", "idx") ?? 0);
                var s = u.State.Book(b.idx);
                var owned = Owned(u).ToList();
                var series = Books.Where(x => x.series == b.series).ToList();
                int done = series.Count(x => StateOf(u, x).Complete == 1);
                bool first = s.justCompleted;
                s.justCompleted = false;
                var mission = Mission(u);
                return new
                {
                    myhistory = new
                    {
                        readBook = owned.Count(x => StateOf(u, x).readCount > 0 || Reached(StateOf(u, x), "2")), readTotalBook = owned.Count,
                        readingTime = s.readSec, readingTotalTime = u.State.books.Values.Sum(x => x.readSec),
                        s.rewardStar, s.rewardTrophy, s.missionStar, s.missionTrophy,
                        mission = mission["inprocess"], complete = (int)mission["complete"], firstComplete = first ? 1 : 0
                    },
                    serieshistory = new
                    {
                        badge = Url("files/badge/" + b.series + ".png"), before = series.Count - done, read = done,
                        congratulations = first && done == series.Count ? 1 : 0, sameSeries = SeriesOf(b).name
                    },
                    book = BookJson(b, u)
                };
            });

            // Saves the word tapped on a page (wordNum = its place in the page's overlay words); saving it again answers the same word.
            Map("urlVocaAdd", (req, u) =>
            {
                var v = req["vocabulary"];
                var b = FindBook(Int(v, "bookIndex") ?? 0);
                int page = Int(v, "pageNum") ?? -1, num = Int(v, "wordNum") ?? -1;
                var words = page >= 0 && page < b.pages.Count ? Words(b.pages[page]) : new string[0];
                var word = Str(v, "word") ?? "";
                if (num < 0 || num >= words.Length || !Clean(words[num]).Equals(word.Trim(), StringComparison.OrdinalIgnoreCase))
                    throw new ApiError("040001", "This word is not on the page.");
                var w = u.State.words.FirstOrDefault(x => x.bookIndex == b.idx && x.pageNum == page && x.wordNum == num);
                if (w == null)
                    u.State.words.Add(w = new Word { idx = NextId(), bookIndex = b.idx, pageNum = page, wordNum = num, word = Clean(words[num]), sentence = Str(v, "sentence") ?? "" });
                return new { bookWord = WordJson(w) };
            });

            // Removes one word (idx, from the ebook) or several (idxList, from My Vocabulary).
            Map("urlVocaRemove", (req, u) =>
            {
                var v = req["vocabulary"];
                var ids = Ints(v, "idxList");
                if (Int(v, "idx") is int one && one != 0) ids.Add(one);
                if (ids.Count == 0 || u.State.words.RemoveAll(w => ids.Contains(w.idx)) == 0) throw new ApiError("040002", "The word was not found.");
                return new { };
            });

            Map("urlMyVoca", (req, u) => new { myWordList = new JArray(u.State.words.OrderByDescending(w => w.inputDate).Select(WordJson)) });

            Map("urlVocaBook", (req, u) =>
            {
                var b = FindBook(Int(req, "vocabulary", "bookIndex") ?? 0);
                return new { bookWords = new JArray(u.State.words.Where(w => w.bookIndex == b.idx).OrderBy(w => w.pageNum).ThenBy(w => w.wordNum).Select(WordJson)) };
            });
        }
    }
}
