/*
 * One book entry in a BooksDao list, combining payment status, season, metadata, and read, quiz,
 * report and downloadable-content details.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class BookListItemDao : JsonDao
    {
        public string seq;
        public string payYn;
        public PayMsgDao payMsg;
        public string readStatus;
        public string quizStatus;
        public string reportStatus;
        public string regYear;
        public string season;
        public BookInfoDao info;
        public BookReadInfoDao read;
        public BookQuizInfoDao quiz;
        public BookReportInfoDao report;
        public ContentInfoDao content;
    }
}
