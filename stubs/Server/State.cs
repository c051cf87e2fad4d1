// Part of the server replacement (stand-in for the Lorleria backend): catalog data (data/*.json) and per-user state.
// Every class is partial: other parts add fields in their own files (Newtonsoft fills them from data/state.json too).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lorleria.Server
{
    public partial class AppConfig
    {
        public string version, minVersion, updateUrl, compulsionMsg, choiceMsg, checkMsg;
        public string signupUrl, findIdUrl, findPwUrl, matchUrl, manualUrl, guideUrl;
        public int timeout = 60, missionStar;
    }

    public partial class Topic { public string code, name; }
    public partial class Course { public int idx, booksPerWeek = 2; public string name; }
    public partial class Series { public int idx, course; public string code, name; }

    public partial class Book
    {
        public int idx, seq;
        public string isbn, title, author, publishing, atos, lexile, genre, series, topic, version, encKey;
        public string diagramType = "4", learnMoreUrl = "";
        public List<string> pages = new List<string>();
    }

    public partial class Ticket
    {
        public int course, days;
        public DateTime start;
        public int startDaysAgo { set => start = DateTime.Today.AddDays(-value); }
        public DateTime End => start.AddDays(days);
        public bool Active => DateTime.Today >= start && DateTime.Today < End;
    }

    public partial class User
    {
        public int idx;
        public string id, password, name, nick, type, myCharater, parentCode = "";
        public JObject avatar = new JObject();
        public List<Ticket> tickets = new List<Ticket>();
        public List<string> friends = new List<string>();
        [JsonIgnore] public State State = new State();
        public Ticket TicketFor(int course) => tickets.FirstOrDefault(t => t.course == course && t.Active);
    }

    /// <summary>Per-user state, kept in memory; seeded from data/state.json (by user id).</summary>
    public partial class State
    {
        public List<string> interests = new List<string>();           // checked topic codes
        public Dictionary<int, BookState> books = new Dictionary<int, BookState>(); // by book idx
        public List<Word> words = new List<Word>();                    // saved vocabulary
        public int star, trophy;
        public string lte = "N";                                       // mobile-data download consent (auth changeStatus)
        public BookState Book(int idx) => books.TryGetValue(idx, out var b) ? b : books[idx] = new BookState();
    }

    /// <summary>One user's progress on one book. status "0" new, "1" reading, "2" read (quiz next), "3" quiz done (diagram next), "4" complete.</summary>
    public partial class BookState
    {
        public string status = "0";
        public int lastPage, readSec, readCount, like;
        public List<int> readPages = new List<int>();                 // 0-based pages read
        public DateTime? firstRead, lastRead;
        public int firstReadDaysAgo { set => firstRead = DateTime.Now.AddDays(-value); }
        public int lastReadDaysAgo { set => lastRead = DateTime.Now.AddDays(-value); }
        public int Complete => status == "4" ? 1 : 0;
    }

    public partial class Word
    {
        public int idx, bookIndex, pageNum, wordNum;
        public string word, sentence;
        public DateTime inputDate = DateTime.Now;
        public int daysAgo { set => inputDate = DateTime.Now.AddDays(-value); }
    }
}
