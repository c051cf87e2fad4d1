/*
 * Authentication outcome, carried in ResponseDao.auth, with status, code and message strings.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class AuthResultDao : JsonDao
    {
        public string authStatus;
        public string resultCode;
        public string msg;

    }
}
