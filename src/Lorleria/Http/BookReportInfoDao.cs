/*
 * Report status, submission date and link, all strings.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class BookReportInfoDao : JsonDao
    {
        public string status;
        public string submitDate;
        public string url;
    }
}
