/*
 * Server result status, with both code/msg and resultCode/message fields, plus the action, link
 * and button labels used by the request handler's popups.
 */
using System;
using Newtonsoft.Json;

namespace Lorleria.Http
{
    [System.Serializable]
    public class ResultDao : JsonDao
    {
        public string code;
        public string msg;

        public string resultCode;
        public string message;
        public string action;
        public string link;
        public string cancel;
        public string ok;

        /// <summary>
        /// Returns true when result is non-null and either code or resultCode is "00". For example,
        /// code null with resultCode "00" gives true, while a null result gives false.
        /// </summary>
        public static bool IsSucess(ResultDao result)
        {
            return result != null && (result.code == "00" || result.resultCode == "00");
        }
    }
}
