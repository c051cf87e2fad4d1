// Part of the server replacement (stand-in for the Lorleria backend): book/series/topic JSON computed from the state,
// and the dashboard, book detail, like, search, collection and course endpoints.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Lorleria.Server
{
    public partial class LorleriaServer
    {
        /// <summary>Called on every book JSON that BookJson builds (other parts add their fields: diagram resource, quiz...).</summary>
        public readonly List<Action<JObject, Book, User>> BookDecorators = new List<Action<JObject, Book, User>>();

        public Series SeriesOf(Book b) => SeriesList.First(s => s.code == b.series);
        public Course CourseOf(Book b) => Courses.First(c => c.idx == SeriesOf(b).course);
        public Topic TopicOf(Book b) => Topics.First(t => t.code == b.topic);
        public Book FindBook(int idx, string isbn = null) =>
            Books.FirstOrDefault(b => b.idx == idx || (isbn != null && b.isbn == isbn)) ?? throw new ApiError("020001", "The book was not found.");
        public BookState StateOf(User u, Book b) => u != null && u.State.books.TryGetValue(b.idx, out var s) ? s : new BookState();
        public int Use(User u, Book b) => u?.TicketFor(CourseOf(b).idx) != null ? 1 : 0;
        public int LikeCount(Book b) => Users.Count(x => StateOf(x, b).like == 1);
        public IEnumerable<Book> Owned(User u) => Books.Where(b => Use(u, b) == 1);
        public static string Day(DateTime? d, string fmt = "yyyy-MM-dd") => d?.ToString(fmt) ?? "";

        List<Book[]> Weeks(Course c) => Books.Where(b => CourseOf(b) == c).Chunk(c.booksPerWeek).ToList();
        int WeekNow(User u, Course c)
        {
            var t = u.TicketFor(c.idx);
            return t == null ? -1 : Math.Min((DateTime.Today - t.start).Days / 7, Weeks(c).Count - 1);
        }
        Book CurrentBook(User u, Course c) => Books.FirstOrDefault(b => CourseOf(b) == c && Use(u, b) == 1 && StateOf(u, b).Complete == 0);
        // The course studied now: the first with an unfinished book of the user's, else the last one the user holds.
        Course StudyCourse(User u) => Courses.FirstOrDefault(c => CurrentBook(u, c) != null) ?? Courses.LastOrDefault(c => u.TicketFor(c.idx) != null);
        IEnumerable<Book> WeekBooks(User u) => StudyCourse(u) is Course c ? Weeks(c)[WeekNow(u, c)] : new Book[0];
        Book RecentBook(User u) => Books.Where(b => StateOf(u, b).lastRead != null).OrderByDescending(b => StateOf(u, b).lastRead).FirstOrDefault();

        public JObject BookJson(Book b, User u)
        {
            var s = StateOf(u, b);
            var c = CourseOf(b);
            var t = u?.TicketFor(c.idx);
            int week = Weeks(c).FindIndex(w => w.Contains(b));
            var o = new JObject
            {
                ["idx"] = b.idx, ["seq"] = b.seq, ["title"] = b.title, ["cover"] = Url("files/cover/" + b.isbn + ".png"),
                ["seriesName"] = SeriesOf(b).name, ["courseName"] = c.name, ["topicName"] = TopicOf(b).name, ["isbn"] = b.isbn,
                ["author"] = b.author, ["genre"] = b.genre, ["lexile"] = b.lexile, ["atos"] = b.atos, ["publishing"] = b.publishing,
                ["complete"] = s.Complete, ["use"] = Use(u, b), ["like"] = s.like, ["learnMoreUrl"] = b.learnMoreUrl, ["status"] = s.status,
                ["option"] = "", ["lastPage"] = s.lastPage, ["likeCount"] = u == null ? 0 : LikeCount(b), ["readCount"] = s.readCount,
                ["readRate"] = b.pages.Count == 0 ? 0 : s.readPages.Distinct().Count() * 100 / b.pages.Count, ["readSec"] = s.readSec,
                ["series"] = SeriesJson(SeriesOf(b), u, false),
                ["diagram"] = new JObject
                {
                    ["idx"] = b.idx, ["diagramType"] = b.diagramType, ["isbn"] = b.isbn, ["bookName"] = b.title, ["topicName"] = TopicOf(b).name,
                    ["resource"] = new JObject { ["encKey"] = "", ["version"] = "", ["path"] = "" }
                },
                ["resource"] = new JObject { ["encKey"] = b.encKey, ["version"] = b.version, ["path"] = Url("files/book/" + b.isbn + ".zip") },
                ["current"] = u != null && CurrentBook(u, c) == b ? 1 : 0,
                ["weekSDate"] = t == null ? "" : Day(t.start.AddDays(7 * week), "yyyy.MM.dd"),
                ["weekEDate"] = t == null ? "" : Day(t.start.AddDays(7 * week + 6), "yyyy.MM.dd"),
                ["firstReadDate"] = Day(s.firstRead)
            };
            foreach (var d in BookDecorators) d(o, b, u);
            return o;
        }

        JArray BookList(IEnumerable<Book> books, User u) => new JArray(books.Select(b => BookJson(b, u)));

        public JObject SeriesJson(Series s, User u, bool withBooks)
        {
            var books = Books.Where(b => b.series == s.code).ToList();
            int done = books.Count(b => StateOf(u, b).Complete == 1);
            return new JObject
            {
                ["idx"] = s.idx, ["code"] = s.code, ["name"] = s.name, ["badge"] = Url("files/badge/" + s.code + ".png"),
                ["courseName"] = Courses.First(c => c.idx == s.course).name, ["check"] = 0,
                ["badgeCount"] = done, ["totalCount"] = books.Count, ["complete"] = done == books.Count ? 1 : 0,
                ["progress"] = Progress(done, books.Count), ["bookList"] = withBooks ? BookList(books, u) : new JArray()
            };
        }

        public JObject TopicJson(Topic t, User u, bool withBooks) => new JObject
        {
            ["name"] = t.name, ["code"] = t.code, ["icon"] = Url("files/icon/" + t.code + ".png"),
            ["check"] = u != null && u.State.interests.Contains(t.code) ? 1 : 0,
            ["bookList"] = withBooks ? BookList(Books.Where(b => b.topic == t.code), u) : new JArray()
        };

        static JObject Progress(int progress, int total) => new JObject { ["progress"] = progress, ["total"] = total };

        JObject Mission(User u)
        {
            var week = WeekBooks(u).ToList();
            int done = Courses.Sum(c => Weeks(c).Take(Math.Max(0, WeekNow(u, c))).Count(w => w.All(b => StateOf(u, b).Complete == 1)));
            return new JObject
            {
                ["inprocess"] = Progress(week.Count(b => StateOf(u, b).Complete == 1), week.Count),
                ["complete"] = done, ["reward"] = App.missionStar * week.Count
            };
        }

        JObject StemCamp(User u)
        {
            var owned = Owned(u).ToList();
            var series = SeriesList.Where(s => owned.Any(b => b.series == s.code)).ToList();
            var words = owned.Where(b => StateOf(u, b).Complete == 1).SelectMany(b => b.pages)
                .SelectMany(Words).Select(w => w.Trim('.', ',', '!', '?').ToLowerInvariant()).Distinct().Count();
            var end = u.tickets.Where(t => t.Active).Select(t => (DateTime?)t.End).Max();
            return new JObject
            {
                ["readProgress"] = Progress(owned.Count(b => StateOf(u, b).Complete == 1), owned.Count),
                ["seriesProgress"] = Progress(series.Count(s => (int)SeriesJson(s, u, false)["complete"] == 1), series.Count),
                ["wordProgress"] = Progress(u.State.words.Count, Math.Max(words, u.State.words.Count)),
                ["ticket"] = Day(end, "yyyy.MM.dd")
            };
        }

        JObject Dashboard(User u)
        {
            var recent = RecentBook(u);
            var week = WeekBooks(u).ToList();
            var sample = recent ?? week.FirstOrDefault() ?? Owned(u).FirstOrDefault() ?? Books[0];
            return new JObject
            {
                ["user"] = UserJson(u), ["stemCamp"] = StemCamp(u), ["mission"] = Mission(u),
                ["myMatch"] = new JObject { ["friendsCount"] = u.friends.Count, ["userCount"] = Users.Count, ["trophy"] = u.State.trophy, ["star"] = u.State.star },
                ["welcomeGuide"] = new JObject { ["icon"] = "", ["url"] = App.guideUrl, ["sample"] = BookJson(sample, u) },
                ["myRecently"] = recent != null ? BookJson(recent, u) : new JObject { ["idx"] = 0, ["title"] = "", ["isbn"] = "" },
                ["otherBooks"] = new JArray(Topics.OrderBy(t => t.name).Select(t => TopicJson(t, u, false)))
            };
        }

        void MapHome()
        {
            Map("urlMain2", (req, u) =>
            {
                var o = Dashboard(u);
                var week = WeekBooks(u).ToList();
                o["weekMore"] = new JObject { ["weekComplete"] = week.Count > 0 && week.All(b => StateOf(u, b).Complete == 1) ? 1 : 0, ["weekBooks"] = BookList(week, u) };
                var liked = Books.Where(b => u.State.interests.Contains(b.topic)).ToList();
                if (liked.Count == 0) liked = Books;
                var more = liked.Where(b => StateOf(u, b).Complete == 0 && !week.Contains(b)).ToList();
                if (more.Count == 0) more = liked;
                o["exploreMore"] = new JObject { ["title"] = "Explore more " + TopicOf(more[0]).name, ["booklist"] = BookList(more.Take(4), u) };
                return o;
            });

            Map("urlBookDetail", (req, u) =>
            {
                var b = FindBook((int?)req["book"]?["idx"] ?? 0, (string)req["book"]?["isbn"]);
                return new { book = BookJson(b, u), series = SeriesJson(SeriesOf(b), u, true), topic = TopicJson(TopicOf(b), u, true) };
            });

            Map("urlBookLike", (req, u) =>
            {
                var b = FindBook((int?)req["book"]?["idx"] ?? 0);
                var s = u.State.Book(b.idx);
                if (s.Complete == 0) throw new ApiError("020002", "You can press this button after finishing the book.");
                s.like = (int?)req["book"]?["like"] == 1 ? 1 : 0;
                return new { book = BookJson(b, u) };
            });

            Map("urlSearch", (req, u) => new { myBookList = BookList(Books, u) });

            Map("urlCollection", (req, u) =>
            {
                var mine = Courses.Where(c => u.TicketFor(c.idx) != null).ToList();
                var series = SeriesList.Where(s => mine.Any(c => c.idx == s.course)).Select(s => SeriesJson(s, u, false)).ToList();
                return new
                {
                    myCollection = new JObject
                    {
                        ["title"] = "My Collection",
                        ["progress"] = Progress(series.Count(s => (int)s["complete"] == 1), series.Count),
                        ["courseList"] = new JArray(mine.Select(c => new JObject
                        {
                            ["idx"] = c.idx, ["name"] = c.name, ["totalSeriseCount"] = SeriesList.Count(s => s.course == c.idx),
                            ["mySerieslist"] = new JArray(series.Where(s => (string)s["courseName"] == c.name))
                        }))
                    }
                };
            });

            Map("urlCourse", (req, u) =>
            {
                var current = StudyCourse(u);
                return new
                {
                    myCourse = new JObject
                    {
                        ["courseList"] = new JArray(Courses.Select(c =>
                        {
                            var books = Books.Where(b => CourseOf(b) == c).ToList();
                            var used = books.Where(b => Use(u, b) == 1).Select(b => StateOf(u, b)).ToList();
                            var t = u.TicketFor(c.idx);
                            return new JObject
                            {
                                ["idx"] = c.idx, ["name"] = c.name, ["current"] = c == current ? 1 : 0,
                                ["startDate"] = Day(t?.start, "yy.MM.dd"), ["endDate"] = Day(t?.End, "yy.MM.dd"),
                                ["totalBookCount"] = books.Count, ["useBookCount"] = used.Count, ["myBooklist"] = BookList(books, u),
                                ["beforeCnt"] = used.Count(s => s.status == "0"), ["continueCnt"] = used.Count(s => s.status != "0" && s.Complete == 0),
                                ["completeCnt"] = used.Count(s => s.Complete == 1), ["favoriteCnt"] = used.Count(s => s.like == 1)
                            };
                        }))
                    }
                };
            });
        }
    }
}
