// Stand-in for the maker's NetLibrary.ReportPrint.TableColumnCollection: the columns of an
// Excel export, each a data column and its title (see README).
using System.Collections.Generic;
using System.Data;

namespace NetLibrary.ReportPrint
{
    public class TableColumn
    {
        public string ColumnName { get; set; }
        public string Title { get; set; }
        public string Format { get; set; }
    }

    public class TableColumnCollection : List<TableColumn>
    {
        public void Add(string ColumnName, string Title)
        {
            Add(ColumnName, Title, DbType.String, "");
        }

        public void Add(string ColumnName, string Title, DbType Type)
        {
            Add(ColumnName, Title, Type, "");
        }

        public void Add(string ColumnName, string Title, DbType Type, string Format)
        {
            Add(new TableColumn { ColumnName = ColumnName, Title = Title, Format = Format });
        }
    }
}
