/*
 * Holds one shared URL string, read from ResponseDao.commonUrl.
 */
using System;

namespace Lorleria.Http
{
    [Serializable]
    public class CommonUrlDao : JsonDao
    {
        public string manual;

    }
}
