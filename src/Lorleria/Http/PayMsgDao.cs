/*
 * Payment message with a use flag and text, attached to BookListItemDao.payMsg.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class PayMsgDao : JsonDao
    {
        public string useYn;
        public string msgStr;
    }
}
