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

        /// <summary>A comma-separated text file (UTF-8); its first line names the columns, a field may be quoted with ".</summary>
        public DataTable GetdataFromCVS2(string FilePath)
        {
            DataTable dt = new DataTable();
            string[] lines = File.ReadAllLines(FilePath, System.Text.Encoding.UTF8);
            for (int i = 0; i < lines.Length; i++)
            {
                if (lines[i].Trim() == "") continue;
                System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();
                System.Text.StringBuilder field = new System.Text.StringBuilder();
                bool quoted = false;
                string line = lines[i];
                for (int c = 0; c < line.Length; c++)
                {
                    if (line[c] == '"' && quoted && c + 1 < line.Length && line[c + 1] == '"') { field.Append('"'); c++; }
                    else if (line[c] == '"') quoted = !quoted;
                    else if (line[c] == ',' && !quoted) { fields.Add(field.ToString()); field.Clear(); }
                    else field.Append(line[c]);
                }
                fields.Add(field.ToString());
                if (dt.Columns.Count == 0)
                {
                    foreach (string name in fields) dt.Columns.Add(dt.Columns.Contains(name.Trim()) ? "Column" + dt.Columns.Count : name.Trim());
                    continue;
                }
                DataRow row = dt.NewRow();
                for (int c = 0; c < dt.Columns.Count && c < fields.Count; c++) row[c] = fields[c];
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>The same for Taobao's order exports.</summary>
        public DataTable GetdataFromCVS(string FilePath)
        {
            return GetdataFromCVS2(FilePath);
        }

        /// <summary>Writes the columns of dt as an .xls file under ExcelFiles/ of the web site; returns its path from the site's root.</summary>
        public string Export(DataTable dt, TableColumnCollection cols)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            Sheet(book, "Sheet1", dt, cols);
            return Save(book);
        }

        /// <summary>The same with two sheets: dt's columns and then detail's (orders and their goods).</summary>
        public string ExportTwo(DataTable dt, DataTable detail, TableColumnCollection cols, TableColumnCollection detailCols)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            Sheet(book, "Sheet1", dt, cols);
            Sheet(book, "Sheet2", detail, detailCols);
            return Save(book);
        }

        /// <summary>A sheet of the columns' titles and values; a value with a Format (a date) is written in it.</summary>
        static void Sheet(HSSFWorkbook book, string name, DataTable dt, TableColumnCollection cols)
        {
            ISheet sheet = book.CreateSheet(name);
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
                    row.CreateCell(c).SetCellValue(value == null || value == DBNull.Value ? "" : !string.IsNullOrEmpty(cols[c].Format) && value is IFormattable f
                        ? f.ToString(cols[c].Format, null) : Convert.ToString(value));
                }
            }
        }

        static string Save(HSSFWorkbook book)
        {
            string url = NewFile(".xls", out string path);
            using (FileStream fs = File.Create(path))
            {
                book.Write(fs);
            }
            return url;
        }

        /// <summary>A new file name with the extension under ExcelFiles/ (the folder made when missing); returns its path from the web root, path is the full one.</summary>
        internal static string NewFile(string extension, out string path)
        {
            string url = "ExcelFiles/" + Guid.NewGuid().ToString("N") + extension;
            path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, url);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return url;
        }
    }
}
