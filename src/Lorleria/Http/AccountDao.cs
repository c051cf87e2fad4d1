/*
 * Plain account record returned by the server, carried in ResponseDao.account and filled from a
 * response body by DeSerialize.
 */
using System;
namespace Lorleria.Http
{
    [System.Serializable]
    public class AccountDao : JsonDao
    {
        public string accessKey;
        public string idx;
        public string id;
        public string name;
        public string code;
        public string type;
        public string photo;
        public string level;
        public string campus;
    }
}
