// Stand-in for SQL Server, the database the program's given statistics SQL is written for (see README):
// its two forms PostgreSQL lacks, select items "Name=expr" and DATEDIFF(day,a,b), are rewritten just
// before that SQL runs on PostgreSQL through DbHelper.
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace NetLibrary.Data
{
    public static class SqlServer
    {
        /// <summary>Runs SQL Server's sql (values written in it); the rows it gives.</summary>
        public static DataTable Table(string sql)
        {
            return DbHelper.DataSet(Rewrite(sql)).Tables[0];
        }

        /// <summary>sql with each DATEDIFF(day,a,b) as the days from a to b and each select item Name=expr as "expr as Name".</summary>
        public static string Rewrite(string sql)
        {
            MatchCollection m = Regex.Matches(sql, @"\bdatediff\s*\(\s*day\s*,", RegexOptions.IgnoreCase);
            for (int k = m.Count - 1; k >= 0; k--)
            {
                int a = m[k].Index + m[k].Length, b = End(sql, a, false) + 1, close = End(sql, b, false);
                sql = sql.Substring(0, m[k].Index) + "(cast(" + sql.Substring(b, close - b) + " as date)-cast(" + sql.Substring(a, b - 1 - a) + " as date))" + sql.Substring(close + 1);
            }
            m = Regex.Matches(sql, @"\bselect\b", RegexOptions.IgnoreCase);
            for (int k = m.Count - 1; k >= 0; k--)
            {
                for (int i = m[k].Index + m[k].Length; ; i++)
                {
                    int e = End(sql, i, true);
                    Match item = Regex.Match(sql.Substring(i, e - i), @"^(\s*)(\w+)\s*=(?!=)");
                    if (item.Success)
                    {
                        string text = item.Groups[1].Value + sql.Substring(i + item.Length, e - i - item.Length).Trim() + " as " + item.Groups[2].Value + " ";
                        sql = sql.Substring(0, i) + text + sql.Substring(e);
                        e = i + text.Length;
                    }
                    i = e;
                    if (i >= sql.Length || sql[i] != ',') break;
                }
            }
            return sql;
        }

        /// <summary>Where the item of sql from i ends: at a comma or closing bracket outside brackets and quotes (or a "from" there when fromEnds).</summary>
        static int End(string sql, int i, bool fromEnds)
        {
            int depth = 0;
            for (; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') i = sql.IndexOf('\'', i + 1) < 0 ? sql.Length - 1 : sql.IndexOf('\'', i + 1);
                else if (c == '(') depth++;
                else if (c == ')' && depth-- == 0) return i;
                else if (depth == 0 && (c == ',' || fromEnds && Word(sql, i, "from"))) return i;
            }
            return i;
        }

        static bool Word(string sql, int i, string word)
        {
            Func<int, bool> part = j => j >= 0 && j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_');
            return string.Compare(sql, i, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) == 0 && !part(i - 1) && !part(i + word.Length);
        }
    }
}
