// Stand-in for the maker's NetLibrary.MicrosoftExcel: Excel import and export through NPOI (see README).
using System;
using System.Data;
using System.IO;
using NetLibrary.ReportPrint;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace NetLibrary
{
    public class MicrosoftExcel
    {
        /// <summary>The first sheet of an .xls or .xlsx file; its first row names the columns.</summary>
        public DataTable ImportExcel(string FilePath)
        {
            IWorkbook book;
            using (FileStream fs = File.OpenRead(FilePath))
            {
                book = FilePath.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) ? (IWorkbook)new XSSFWorkbook(fs) : new HSSFWorkbook(fs);
            }
            ISheet sheet = book.GetSheetAt(0);
            DataTable dt = new DataTable();
            IRow head = sheet.GetRow(sheet.FirstRowNum);
            DataFormatter format = new DataFormatter();
            for (int c = 0; head != null && c < head.LastCellNum; c++)
            {
                string name = format.FormatCellValue(head.GetCell(c)).Trim();
                dt.Columns.Add(name == "" || dt.Columns.Contains(name) ? "Column" + c : name);
            }
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null) continue;
                DataRow dr = dt.NewRow();
                bool empty = true;
                for (int c = 0; c < dt.Columns.Count; c++)
                {
                    string value = format.FormatCellValue(row.GetCell(c));
                    dr[c] = value;
                    empty &= value == "";
                }
                if (!empty) dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>Writes the columns of dt as an .xls file under ExcelFiles/ of the web site; returns its path from the site's root.</summary>
        public string Export(DataTable dt, TableColumnCollection cols)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            IRow head = sheet.CreateRow(0);
            for (int c = 0; c < cols.Count; c++)
            {
                head.CreateCell(c).SetCellValue(cols[c].Title);
            }
            for (int r = 0; r < dt.Rows.Count; r++)
            {
                IRow row = sheet.CreateRow(r + 1);
                for (int c = 0; c < cols.Count; c++)
                {
                    object value = dt.Columns.Contains(cols[c].ColumnName) ? dt.Rows[r][cols[c].ColumnName] : null;
                    row.CreateCell(c).SetCellValue(value == null || value == DBNull.Value ? "" : Convert.ToString(value));
                }
            }
            string url = "ExcelFiles/" + Guid.NewGuid().ToString("N") + ".xls";
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, url);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream fs = File.Create(path))
            {
                book.Write(fs);
            }
            return url;
        }
    }
}
