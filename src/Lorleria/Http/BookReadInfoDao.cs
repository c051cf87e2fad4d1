/*
 * Reading status, current and total page as strings, and the pages read.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class BookReadInfoDao : JsonDao
    {
        public string status;
        public string nowPage;
        public string totalPage;
        public string endDate;
        public BookPageInfoDao[] readPages;
    }
}
