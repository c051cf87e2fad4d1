/*
 * Holds the server's app-version record, read from ResponseDao.appInfo. All fields are strings
 * except timeout and avIdx, which are ints. The flag, date and message strings are kept as the
 * server sends them; nothing in this class interprets or validates them.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class AppVersionInfoDao : JsonDao
    {
        public string apiUrl;
        public string sdate;
        public string edate;
        public string evaluateYn;
        public string checkYn;
        public string osType;
        public string appId;
        public string developYn;
        public string regDate;
        public string editDate;
        public string compulsionMsg;
        public string choiceMsg;
        public string updateUrl;
        public string checkMsg;
        public string version;
        public string comment;

        public int timeout;
        public int avIdx;

        public string packageName;
    }
}
