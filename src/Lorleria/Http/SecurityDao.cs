using System;

namespace Lorleria.Http
{
    /// <summary>
    /// Holds only the key string.
    /// </summary>
    [Serializable]
    public class SecurityDao : JsonDao
    {
        // 크립토 용 키
        public string encKey;
    }
}
