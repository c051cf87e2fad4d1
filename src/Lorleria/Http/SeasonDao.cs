/*
 * Season and registration period strings for the current account, read from ResponseDao.season.
 */
using System;
using Newtonsoft.Json;

namespace Lorleria.Http
{
    [Serializable]
    public class SeasonDao : JsonDao
    {
        public string regYm;
        public string regYear;
        public string season;
        public string standardRegYm;
        public string startDate;
        public string endDate;
        public string centerIdx;
        public string endRegYm;
        public string studyType;
    }
}
