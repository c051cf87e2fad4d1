// Part of the server replacement (stand-in for the Lorleria backend): a book's diagram (data/diagrams.json), its sessions,
// answers and settings kept per user, My Diagram, the languages, the diagram zip (Diagram.json as the app's DiagramClientData
// reads it, made from the data) and the parents' consent for mobile-data downloads (ask, check, cancel).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lorleria.Server
{
    public partial class State
    {
        public string diagramLocale = "en_US", diagramPlay = "Y", myDiagramLocale = "en_US", myDiagramPlay = "Y";
    }

    public class DiagramData
    {
        public List<string> languages = new List<string>();
        public Dictionary<int, DiagramBook> books = new Dictionary<int, DiagramBook>();
    }

    public class DiagramBook
    {
        public string type, direction = "";
        public List<string> boxes = new List<string>(), titles = new List<string>();
        public List<List<string>> sentences = new List<List<string>>(), links = new List<List<string>>();
        public Dictionary<string, string> words = new Dictionary<string, string>();
    }

    public partial class LorleriaServer
    {
        DiagramData diagrams;
        readonly Dictionary<string, byte[]> diagramZips = new Dictionary<string, byte[]>();
        static readonly string[] Locales = { "ko_KR", "en_US", "en_kr" };

        DiagramBook DiagramOf(Book b) =>
            diagrams.books.TryGetValue(b.idx, out var d) ? d : throw new ApiError("060001", "This book has no diagram.");

        /// <summary>The words asked: diagram boxes (T1..), sentence blanks ^word^ (TXT1..), match pairs' first words (P1..).</summary>
        static List<(string id, string word)> Asked(DiagramBook d)
        {
            var asked = d.boxes.Select((w, i) => ("T" + (i + 1), w)).ToList();
            foreach (Match m in Regex.Matches(string.Join("\n", d.sentences.Select(s => s[0])), @"\^([^\^]+)\^"))
                asked.Add(("TXT" + (asked.Count(a => a.Item1.StartsWith("TXT")) + 1), m.Groups[1].Value));
            asked.AddRange(d.links.Select((l, i) => ("P" + (i + 1), l[0])));
            return asked;
        }

        JObject DiagramWord(DiagramBook d, string id, string word) => new JObject
        {
            ["textId"] = id, ["word"] = word, ["wordLocale"] = d.words.TryGetValue(word.ToLowerInvariant(), out var l) ? l : "",
            ["audio"] = Url("files/audio/diagram/" + Uri.EscapeDataString(word) + ".mp3"), ["image"] = Url("files/image/diagram/" + Uri.EscapeDataString(word) + ".png")
        };

        /// <summary>Diagram.json: DiagramClientData.parentData, a tree of DiagramObjectData (a picture, the title, one text box per box word).</summary>
        string DiagramFile(Book b, DiagramBook d)
        {
            static JObject V(float x, float y) => new JObject { ["x"] = x, ["y"] = y };
            static JObject Node(string name, float x, float y, float w, float h, JObject more)
            {
                var o = new JObject { ["name"] = name, ["anchoredPosition"] = V(x, y), ["sizeDelta"] = V(w, h), ["listOfChildrenData"] = new JArray() };
                o.Merge(more);
                return o;
            }
            var kids = new JArray
            {
                Node("image-bg", 0, 0, 800, 480, new JObject { ["bIsImage"] = true, ["imgPath"] = "bg.png" }),
                Node("text-title", 0, 190, 700, 60, new JObject { ["bIsText"] = true, ["strText"] = b.title, ["fontSize"] = 32, ["hexColorText"] = "#333333" })
            };
            for (int i = 0; i < d.boxes.Count; i++)
                kids.Add(Node("prefab-textbox-" + (i + 1), d.boxes.Count == 1 ? 0 : -250 + 500f * i / (d.boxes.Count - 1), -40, 200, 60, new JObject
                {
                    ["bIsTextBox"] = true, ["strTextBoxId"] = "T" + (i + 1), ["strText"] = d.boxes[i], ["hexColorDefaultBox"] = "_FFFFFF", ["fontSize"] = 28
                }));
            var root = Node("diagram-" + b.isbn, 0, 0, 800, 480, new JObject { ["strDiagramId"] = b.isbn });
            root["listOfChildrenData"] = kids;
            return new JObject { ["parentData"] = root }.ToString(Formatting.Indented);
        }

        JObject DiagramResource(Book b, DiagramBook d) => d.type == "4"
            ? new JObject { ["encKey"] = "", ["version"] = "", ["path"] = "" }
            : new JObject { ["encKey"] = "", ["version"] = (Fnv(DiagramFile(b, d)) & 0x7fffffff).ToString(), ["path"] = Url("files/diagram/" + b.isbn + ".zip") };

        byte[] DiagramZip(Book b, DiagramBook d)
        {
            var json = DiagramFile(b, d);
            if (diagramZips.TryGetValue(json, out var z)) return z;
            return diagramZips[json] = Zip(Add =>
            {
                Add("Diagram.json", Encoding.UTF8.GetBytes(json));
                Add("bg.png", Png(16, 10, b.isbn + "diagram"));
            });
        }

        JObject DiagramJson(Book b, User u, bool mine)
        {
            var d = DiagramOf(b);
            var open = u.State.runs.LastOrDefault(r => !r.quiz && r.book == b.idx && !r.ended);
            var sentences = d.type == "4" ? d.titles.Select(t => new List<string> { t, d.words.TryGetValue(t.ToLowerInvariant(), out var l) ? l : "" }).ToList() : d.sentences;
            return new JObject
            {
                ["idx"] = b.idx, ["seq"] = b.seq, ["diagramType"] = d.type, ["isbn"] = b.isbn, ["bookName"] = b.title, ["topicName"] = TopicOf(b).name,
                ["studyIndex"] = open?.idx ?? 0, ["studyDate"] = "",
                ["locale"] = mine ? u.State.myDiagramLocale : u.State.diagramLocale, ["play"] = mine ? u.State.myDiagramPlay : u.State.diagramPlay,
                ["direction"] = d.direction, ["directionAudio"] = Url("files/audio/diagram/direction-" + b.idx + ".mp3"),
                ["resource"] = DiagramResource(b, d),
                ["questionList"] = new JArray(Asked(d).Select(a => DiagramWord(d, a.id, a.word))),
                ["localeList"] = new JArray(Asked(d).Select(a => a.word).Distinct().Select(w => DiagramWord(d, "", w))),
                ["linkList"] = new JArray(d.links.Select((l, i) => new JObject
                {
                    ["primary"] = DiagramWord(d, "P" + (i + 1), l[0]), ["secondary"] = DiagramWord(d, "S" + (i + 1), l[1])
                })),
                ["sentenceList"] = new JArray(sentences.Select((s, i) => new JObject
                {
                    ["num"] = (i + 1).ToString(), ["sentence"] = s[0], ["sentenceLocale"] = s.Count > 1 ? s[1] : "", ["countryCd"] = "KR",
                    ["sentenceAudioPath"] = Url("files/audio/diagram/sentence-" + b.idx + "-" + (i + 1) + ".mp3")
                }))
            };
        }

        static string Setting(JObject req, string name, string[] allowed) =>
            allowed.Contains(Str(req, name)) ? Str(req, name) : throw new ApiError("060004", "This setting is not supported.");

        const string NoParent = "No parent is registered for this account.";
        static object AuthReply(User u, string rc, string msg) => new { auth = new { authStatus = u.State.lte, resultCode = rc, msg } };

        void MapDiagram()
        {
            diagrams = Load<DiagramData>("diagrams.json") ?? new DiagramData();
            foreach (var b in Books)
                if (diagrams.books.TryGetValue(b.idx, out var d)) b.diagramType = d.type;
            BookDecorators.Add((o, b, u) => { if (diagrams.books.TryGetValue(b.idx, out var d)) o["diagram"]["resource"] = DiagramResource(b, d); });
            MapFile("diagram/", n =>
            {
                var b = Books.FirstOrDefault(x => x.isbn + ".zip" == n);
                return b != null && diagrams.books.TryGetValue(b.idx, out var d) && d.type != "4" ? DiagramZip(b, d) : null;
            });

            // The diagram idx is the book idx.
            Map("urlBookStemDiagram", (req, u) => new { diagram = DiagramJson(OwnedBook(u, Int(req, "diagramIndex") ?? 0), u, false) });

            Map("urlBookStemDiagramStart", (req, u) =>
            {
                var b = OwnedBook(u, Int(req, "diagramIndex") ?? 0);
                DiagramOf(b);
                foreach (var r in u.State.runs.Where(r => !r.quiz && r.book == b.idx && !r.ended)) { r.ended = true; r.end = DateTime.Now; }
                var run = new Study { idx = NextId(), book = b.idx };
                u.State.runs.Add(run);
                return new { diagram = new { studyIndex = run.idx } };
            });

            Map("urlBookStemDiagramAnswer", (req, u) =>
            {
                var q = req["diagram"];
                var run = u.State.OpenStudy(false, Int(q, "studyIndex") ?? 0) ?? throw new ApiError("060002", "This diagram was not started.");
                var word = (Str(q, "word") ?? "").Trim();
                if (!Asked(DiagramOf(FindBook(run.book))).Any(a => a.word.Equals(word, StringComparison.OrdinalIgnoreCase)))
                    throw new ApiError("060003", "This word is not in the diagram.");
                run.answers.Add(new StudyAnswer { value = word, wrongCount = Math.Max(0, Int(q, "wrongCount") ?? 0), studySec = Math.Max(0, Int(q, "studySec") ?? 0) });
                return new { };
            });

            Map("urlBookStemDiagramEnd", (req, u) =>
            {
                var run = u.State.OpenStudy(false, Int(req, "diagram", "studyIndex") ?? 0) ?? throw new ApiError("060002", "This diagram was not started.");
                run.ended = true;
                run.end = DateTime.Now;
                run.studySec = Int(req, "diagram", "studySec") is int sec && sec > 0 ? sec : (int)(run.end - run.start).TotalSeconds;
                var b = FindBook(run.book);
                var s = u.State.Book(b.idx);
                s.diagramDone = true;
                Advance(u, b, s);
                return new { };
            });

            Map("urlBookStemDiagramLocale", (req, u) => { u.State.diagramLocale = Setting(req, "locale", Locales); return new { }; });
            Map("urlBookStemDiagramAudioPlay", (req, u) => { u.State.diagramPlay = Setting(req, "play", new[] { "Y", "N" }); return new { }; });
            Map("urlMyDiagramLocale", (req, u) => { u.State.myDiagramLocale = Setting(req, "locale", Locales); return new { }; });
            Map("urlMyDiagramAudioPlay", (req, u) => { u.State.myDiagramPlay = Setting(req, "play", new[] { "Y", "N" }); return new { }; });

            Map("urlLanguage", (req, u) => new { languageList = new JArray(diagrams.languages.Select(n => new JObject { ["name"] = n })) });

            // The diagrams the user finished (a finished session, or a completed book), of the course asked (0 = all).
            Map("urlMyDiagram", (req, u) =>
            {
                int course = Int(req, "courseIndex") ?? 0;
                var list = new JArray();
                foreach (var b in Books.Where(x => diagrams.books.ContainsKey(x.idx) && (course == 0 || CourseOf(x).idx == course)))
                {
                    var run = u.State.runs.LastOrDefault(r => !r.quiz && r.ended && r.book == b.idx);
                    var s = StateOf(u, b);
                    if (run == null && s.Complete == 0) continue;
                    var o = DiagramJson(b, u, true);
                    o["studyIndex"] = run?.idx ?? 0;
                    o["studyDate"] = Day(run?.end ?? s.lastRead ?? s.firstRead ?? DateTime.Now, "yyyy-MM-dd HH:mm:ss");
                    list.Add(o);
                }
                return new { myDiagram = new JObject { ["diagramList"] = list, ["locale"] = u.State.myDiagramLocale, ["play"] = u.State.myDiagramPlay } };
            });

            // Mobile-data downloads: a parent's code is asked for and checked; cancel turns the consent off.
            Map("DonwloadAuthURL", (req, u) => u.parentCode == "" ? AuthReply(u, "500020", NoParent) : AuthReply(u, "00", "Enter the code your parent gave you."));
            Map("DonwloadAuthCodeURL", (req, u) =>
            {
                if (u.parentCode == "") return AuthReply(u, "500020", NoParent);
                if ((string)req["auth"]?["code"] != u.parentCode) return AuthReply(u, "500040", "The code is incorrect. Please try again.");
                u.State.lte = (string)req["auth"]?["changeStatus"] == "Y" ? "Y" : "N";
                return AuthReply(u, "00", "Confirmed.");
            });
            Map("DonwloadAuthCodeCancelURL", (req, u) =>
            {
                u.State.lte = "N";
                return AuthReply(u, "00", "");
            });
        }
    }
}
