/*
 * Counts of books, reads, quizzes and reports, kept as strings.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class ReadStatusCntDao : JsonDao
    {
        public string book;
        public string read;
        public string quiz;
        public string report;
    }
}
