/*
 * One menu entry with type, code, name and URL strings.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class MenuListItemDao : JsonDao
    {
        public string type;
        public string code;
        public string name;
        public string url;
    }
}
