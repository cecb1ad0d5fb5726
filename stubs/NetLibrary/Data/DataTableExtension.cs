// Stand-in for the maker's NetLibrary.Data.DataTableExtension (see README).
using System.Collections.Generic;
using System.Data;

namespace NetLibrary.Data
{
    public static class DataTableExtension
    {
        /// <summary>The rows of dt as entities, each column into the property of its name.</summary>
        public static List<T> ToList<T>(this DataTable dt) where T : new()
        {
            using (DataTableReader reader = dt.CreateDataReader())
            {
                return DbHelper.Map<T>(reader);
            }
        }
    }
}
