/*
 * Descriptive book metadata. BookListItemDao.info carries it, alongside that item's read, quiz and
 * report progress.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class BookInfoDao : JsonDao
    {
        public string title;
        public string publishing;
        public string author;
        public string isbn;
        public string cover;
        public string gnl;
        public string lexile;
        public string genre;
        public string option;
        public string group;
    }
}
