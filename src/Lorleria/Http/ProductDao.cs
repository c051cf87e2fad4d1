/*
 * A product record with registration month, price, type and indices, plus its unit details. unit
 * starts as a new UnitDao, so it is non-null on a freshly created product.
 */
using System;

namespace Lorleria.Http
{
    [System.Serializable]
    public class ProductDao : JsonDao
    {
        public string regYm;
        public string price;
        public string typeFlag;
        public string masterIdx;
        public string detailIdx;
        public string name;
        public UnitDao unit = new UnitDao();
    }

    [Serializable]
    public class UnitDao : JsonDao
    {
        public string year;
        public string season;
        public string level;
        public string layer;
        public string isbn;
    }
}
