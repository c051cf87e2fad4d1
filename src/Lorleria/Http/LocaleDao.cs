/*
 * Server JSON object holding a single locale name.
 */
using System;

namespace Lorleria.Http
{
    [Serializable]
    public class LocaleDao : JsonDao
    {
        public string name;
    }
}
