/*
 * Defines the user record with its avatar parts, plus ResourceDao, the encKey, version and path
 * triple used by books and diagrams. Avatar does not derive from JsonDao. Its Copy method builds a
 * separate instance with the same six strings, and since strings are immutable, later edits to
 * either object do not affect the other.
 */
using System;

namespace Lorleria.Http
{
    [Serializable]
    public class Avatar
    {
        public string face;
        public string hair;
        public string cap;
        public string message;
        public string body;
        public string costume;

        /// <summary>
        /// Returns a new Avatar field by field, so the caller can edit the copy while keeping the
        /// original unchanged.
        /// </summary>
        public Avatar Copy()
        {
            return new Avatar()
            {
                face = this.face,
                hair = this.hair,
                cap = this.cap,
                message = this.message,
                body = this.body,
                costume = this.costume
            };
        }
    }
    [Serializable]
    public class UserDao : JsonDao
    {
        public string id;
        public string idx;
        public string myCharater;
        public string name;
        public string nick;
        public string type;
        public Avatar avatar;
    }

    /// <summary>
    /// Located resource entry. CopyCourseBookItemDao duplicates it field by field rather than
    /// sharing one instance.
    /// </summary>
    [Serializable]
    public class ResourceDao : JsonDao
    {
        public string encKey;
        public string version;
        public string path;
    }
}
