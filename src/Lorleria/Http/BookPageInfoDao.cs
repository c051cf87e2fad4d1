/*
 * Single page number, kept as a string.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class BookPageInfoDao : JsonDao
    {
        public string pageNo;
    }
}
