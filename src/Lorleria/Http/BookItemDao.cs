/*
 * Defines the learning-content records a response can carry: books, series, topics, courses,
 * calendars, reading progress and result histories. Each one derives from JsonDao, so it can be
 * serialized and deserialized, and the classes nest into one another (a course holds series, a
 * series holds books, a book holds a diagram and resources). The Copy methods fill the instance
 * they are called on from another record and return that same instance, so a fresh object can be
 * built and filled in one expression. Each copies only a chosen subset of fields; every other
 * field keeps its default.
 */
using System;
using System.Collections.Generic;

namespace Lorleria.Http
{
    /// <summary>
    /// One book together with the user's state for it (likes, read counts, seconds read, last
    /// page). It also holds optional nested series, diagram, quiz and resource records.
    /// </summary>
    [Serializable]
    public class BookItemDao : JsonDao
    {
        public int idx;
        public int seq;
        public string title;
        public string cover;
        public string seriesName;
        public string courseName;
        public string topicName;
        public string isbn;
        public string author;
        public string genre;
        public string lexile;
        public string atos;
        public string publishing;
        public int complete;

        public int use;

        public int like;
        public string learnMoreUrl;
        public string status;
        public string option;
        public int lastPage;
        public int likeCount;

        public int readCount;
        public int readRate;
        public int readSec;

        /// <summary>
        /// These nested records stay null unless the response includes them, or unless
        /// CopyCourseBookItemDao creates them.
        /// </summary>
        public SeriesDao series;
        public DiagramDao diagram;
        public QuizDao quiz;
        public ResourceDao resource;
        public int current;
        public string weekSDate;
        public string weekEDate;
        public string firstReadDate;

        public int tempSelected;

        /// <summary>
        /// Copies identity, display and reading-state fields from _data and returns this. It leaves
        /// resource, diagram, series and quiz untouched, and the same goes for genre, lexile,
        /// option, lastPage, readRate and the week dates. _data and its title must be non-null,
        /// because the title is trimmed.
        /// </summary>
        public BookItemDao CopySimpleBookItemDao(BookItemDao _data)
        {
            idx = _data.idx;
            seq = _data.seq;
            cover = _data.cover;
            complete = _data.complete;
            author = _data.author;
            isbn = _data.isbn;
            atos = _data.atos;
            publishing = _data.publishing;
            // Trimming strips surrounding whitespace from the server title, so "  Moon " is stored
            // as "Moon".
            title = _data.title.Trim();
            learnMoreUrl = _data.learnMoreUrl;
            current = _data.current;
            use = _data.use;
            like = _data.like;
            likeCount = _data.likeCount;
            readCount = _data.readCount;
            atos = _data.atos;
            firstReadDate = _data.firstReadDate;
            readSec = _data.readSec;
            status = _data.status;
            seriesName = _data.seriesName;
            topicName = _data.topicName;
            courseName = _data.courseName;
            return this;
        }

        /// <summary>
        /// Copies the same book fields as CopySimpleBookItemDao and also builds fresh resource and
        /// diagram records with their own nested resource. _data.resource, _data.diagram and
        /// _data.diagram.resource must all be non-null, otherwise reading their members throws.
        /// </summary>
        public BookItemDao CopyCourseBookItemDao(BookItemDao _data)
        {
            idx = _data.idx;
            seq = _data.seq;
            cover = _data.cover;
            complete = _data.complete;
            author = _data.author;
            isbn = _data.isbn;
            atos = _data.atos;
            publishing = _data.publishing;
            title = _data.title.Trim();
            learnMoreUrl = _data.learnMoreUrl;
            current = _data.current;
            use = _data.use;
            like = _data.like;
            likeCount = _data.likeCount;
            readCount = _data.readCount;
            firstReadDate = _data.firstReadDate;
            readSec = _data.readSec;
            status = _data.status;
            seriesName = _data.seriesName;
            topicName = _data.topicName;
            courseName = _data.courseName;
            // A new ResourceDao is created here instead of sharing _data.resource, so later edits
            // to this copy's resource do not reach the source record.
            resource = new ResourceDao();
            resource.version = _data.resource.version;
            resource.path = _data.resource.path;
            resource.encKey = _data.resource.encKey;
            // Only idx, diagramType and the resource's version, path and encKey are carried over
            // to the new diagram. Its other members keep whatever a new DiagramDao starts with.
            diagram = new DiagramDao();
            diagram.idx = _data.diagram.idx;
            diagram.diagramType = _data.diagram.diagramType;
            diagram.resource = new ResourceDao();
            diagram.resource.version = _data.diagram.resource.version;
            diagram.resource.path = _data.diagram.resource.path;
            diagram.resource.encKey = _data.diagram.resource.encKey;
            return this;
        }
    }

    /// <summary>
    /// A generic done-versus-total counter. For example, progress 3 with total 10 means three of
    /// ten, and other records reuse it for reading, series, word and mission progress.
    /// </summary>
    [Serializable]
    public class ProgressDao : JsonDao
    {
        public int progress;
        public int total;
 
    }

    /// <summary>
    /// A topic with its selection flag and its books.
    /// </summary>
    [Serializable]
    public class TopicDao : JsonDao
    {
        public string name;
        public string code;
        public string icon;
        public int check;
        public List<BookItemDao> bookList;

        /// <summary>
        /// Copies only code, icon, name and check and returns this; bookList is left as it was on
        /// this instance.
        /// </summary>
        public TopicDao CopyTopicDao(TopicDao _data)
        {
            code = _data.code;
            icon = _data.icon;
            name = _data.name;
            check = _data.check;
            return this;
        }


    }

    /// <summary>
    /// Groups three progress counters with a ticket string.
    /// </summary>
    [Serializable]
    public class StemCampDao : JsonDao
    {
        public ProgressDao readProgress;
        public ProgressDao seriesProgress;
        public ProgressDao wordProgress;
        public String ticket;
    }

    [Serializable]
    public class WelcomeGuideDao : JsonDao
    {
        public string icon;
        public string url;
        public BookItemDao sample;
    }

    [Serializable]
    public class MatchDao : JsonDao
    {
        public int friendsCount;
        public int star;
        public int trophy;
        public int userCount;
    }

    [Serializable]
    public class MainCalendarDao : JsonDao
    {
        public ProgressDao mission;
        public BookItemDao[] readBooks;
        public BookItemDao[] weekBooks;
    }

    /// <summary>
    /// A book series with badge data, counts, books and progress. courseName is filled by
    /// CourseDao.CopyCourseDao and not by the series itself.
    /// </summary>
    [Serializable]
    public class SeriesDao : JsonDao
    {
        public int idx;
        public List<BookItemDao> bookList;
        public string code;
        public string badge;
        public int badgeCount;
        public int totalCount;
        public string name;
        public int check;
        public int complete;
        public ProgressDao progress;

        public string courseName;

        /// <summary>
        /// Copies code, badge, name, check and courseName and returns this. idx, bookList,
        /// badgeCount, totalCount, complete and progress keep their defaults, so the result is a
        /// lightweight stand-alone series entry.
        /// </summary>
        public SeriesDao CopySeriesDao(SeriesDao _data)
        {
            code = _data.code;
            badge = _data.badge;
            name = _data.name;
            check = _data.check;
            courseName = _data.courseName;
            return this;
        }
    }

    /// <summary>
    /// Reading position for one book, with the page lists already read or indexed.
    /// </summary>
    [Serializable]
    public class StemReadInfoDao : JsonDao
    {
        public int readIndex;
        public int pageIndex;
        public int pageNumber;

        public int lastPage;
        public List<int> readPageList;
        public List<int> pageIndexList;
        public string status;
    }

    /// <summary>
    /// Pairs the pages entered (pageIn) and the pages left with seconds read (pageOut) under one
    /// readIndex.
    /// </summary>
    [Serializable]
    public class ReadPageDao : JsonDao
    {
        public int readIndex;
        public ReadPageInDao pageIn;
        public ReadPageOutDao pageOut;
    }

    [Serializable]
    public class ReadPageInDao : JsonDao
    {
        public int viewType;
        public string auto;
        /// <summary>
        /// Starts as an empty list, so page numbers can be added to a new instance without a null
        /// check.
        /// </summary>
        public List<int> pageNumberList = new List<int>();
    }

    [Serializable]
    public class ReadPageOutDao : JsonDao
    {
        public int readSec;
        /// <summary>
        /// Also starts empty for the same reason: pages can be appended before anything else sets
        /// the list.
        /// </summary>
        public List<int> pageOutList = new List<int>();
    }

    /// <summary>
    /// Rewards and totals returned after a book is finished, including its mission progress.
    /// </summary>
    [Serializable]
    public class ResultBookHistoryDao : JsonDao
    {
        public int readBook;
        public int readTotalBook;
        public int readingTime;
        public int readingTotalTime;
        public int rewardStar;
        public int rewardTrophy;
        public int missionStar;
        public int missionTrophy;
        public ResultMissionDao mission;
        public int complete;
        public int firstComplete;
    }

    [Serializable]
    public class ResultMissionDao : JsonDao
    {
        public int progress;
        public int total;
    }

    /// <summary>
    /// Badge and count values returned after a series read.
    /// </summary>
    [Serializable]
    public class ResultSeriesHistoryDao : JsonDao
    {
        public string badge;
        public int before;
        public int read;
        public int congratulations;
        public string sameSeries;
    }
    #region Calendar Schedule

    [Serializable]
    public class CalendarMissionDao : JsonDao
    {
        public ProgressDao inprocess;

        public int complete;
        public int reward;
    }

    [Serializable]
    public class CalendarProgressDao : JsonDao
    {
        public ProgressDao read;
        public ProgressDao diagram;

        public int otherBooks;
    }

    /// <summary>
    /// One course on the calendar, with a ticket period and weekly schedules. The schedules appear
    /// both here and inside the ticket.
    /// </summary>
    [Serializable]
    public class CalendarCourseDao : JsonDao
    {
        public int idx;
        public string name;
        public string current;
        public string startDate;
        public string endDate;
        public int totalBookCount;
        public CalendarTicketDao ticket;
        public CalendarScheduleDao[] scheduleList;
    }

    [Serializable]
    public class CalendarTicketDao : JsonDao
    {
        public string sdate;
        public string edate;
        public CalendarScheduleDao[] scheduleList;
    }

    /// <summary>
    /// One week of a schedule, numbered by weekSeq, with its date range and book list.
    /// </summary>
    [Serializable]
    public class CalendarScheduleDao : JsonDao
    {
        public int weekSeq;
        public string sdate;
        public string edate;
        public int current;
        public BookItemDao[] bookList;
    }
    #endregion

    [Serializable]
    public class ExploreMoreDao : JsonDao
    {
        public string title;
        public List<BookItemDao> booklist;
    }

    [Serializable]
    public class WeekMoreDao : JsonDao
    {
        public int weekComplete;
        public List<BookItemDao> weekBooks;
    }

    /// <summary>
    /// Root of the calendar screen data: overall progress, mission, and the course list.
    /// </summary>
    [Serializable]
    public class CalendarDao : JsonDao
    {
        public CalendarProgressDao progress;

        public CalendarMissionDao mission;

        public CalendarCourseDao[] courseList;
    }

    [Serializable]
    public class CollectionDao : JsonDao
    {
        public string title;
        public ProgressDao progress;
        public List<CollectionListDao> courseList;
    }

    [Serializable]
    public class CollectionListDao : JsonDao
    {
        public int idx;
        public string name;
        public int totalSeriseCount;
        public List<SeriesDao> mySerieslist;
    }

    /// <summary>
    /// A course with its series list and a list of course entries.
    /// </summary>
    [Serializable]
    public class CourseDao : JsonDao
    {
        public int idx;
        public string name;
        public List<SeriesDao> seriesList;
        public List<CourseListDao> courseList;
        
        /// <summary>
        /// Copies idx and name, then rebuilds seriesList from lightweight series copies. courseList
        /// is not copied. _data.seriesList must be non-null, since the loop enumerates it.
        /// </summary>
        public CourseDao CopyCourseDao(CourseDao _data)
        {
            idx = _data.idx;
            name = _data.name;
            seriesList = new List<SeriesDao>();
            foreach (var series in _data.seriesList)
            {
                // This writes the course name onto the source series as well. CopySeriesDao then
                // picks it up, so every copied series carries its course name; the source list is
                // modified as a result.
                series.courseName = _data.name;
                // Each entry is a new SeriesDao holding only the fields CopySeriesDao copies.
                // Changes to the copies therefore do not reach _data's series objects, apart from
                // the courseName set above.
                var newSeries = new SeriesDao();
                newSeries.CopySeriesDao(series);
                seriesList.Add(newSeries);
            }

            return this;
        }
    }

    /// <summary>
    /// A course entry with date range, book counts per reading state, and the user's books.
    /// </summary>
    [Serializable]
    public class CourseListDao : JsonDao
    {
        public int idx;
        public string name;
        public int current;
        public string startDate;
        public string endDate;
        public int totalBookCount;
        public int useBookCount;

        public List<BookItemDao> myBooklist;
        public int beforeCnt;
        public int continueCnt;
        public int completeCnt;
        public int favoriteCnt;
    }

    [Serializable]
    public class MyDiagramDao : JsonDao
    {
        public List<DiagramDao> diagramList;
        public string locale;
        public string play;
    }
}
