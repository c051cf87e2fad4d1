/*
 * A typed list of book entries, held in ResponseDao.books.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class BooksDao : JsonDao
    {
        public string type;
        public BookListItemDao[] list;
    }
}
