/*
 * Downloadable content descriptor: isbn, version, url and size strings.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class ContentInfoDao : JsonDao
    {
        public string isbn;
        public string version;
        public string url;
        public string size;
    }
}
