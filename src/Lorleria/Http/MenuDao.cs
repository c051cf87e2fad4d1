/*
 * Menu container, held in ResponseDao.menu.
 */
using System;
namespace Lorleria.Http
{
    [Serializable]
    public class MenuDao : JsonDao
    {
        public MenuListItemDao[] list;
    }
}
