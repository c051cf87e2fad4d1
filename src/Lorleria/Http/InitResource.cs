/*
 * Maps each resource kind (book, topic, series, course) to an int version and a path, read from
 * ResponseDao.resource.
 */
using System;

namespace Lorleria.Http
{
    [Serializable]
    public class InitResource : JsonDao
    {
        public ResourceInfo book;
        public ResourceInfo topic;
        public ResourceInfo series;
        public ResourceInfo course;
    }

    [Serializable]
    public class ResourceInfo : JsonDao
    {
        public int version;
        public string path;
    }
}
