/*
 * One interest option with its check flag, code, icon and name.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class InterestDao : JsonDao
    {
        public int check;
        public string code;
        public string icon;
        public string name;
    }
}
