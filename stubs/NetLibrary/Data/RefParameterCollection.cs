// Stand-in for the maker's NetLibrary.Data.RefParameterCollection: collects where-conditions
// whose values all go to the database as parameters (see README).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

namespace NetLibrary.Data
{
    public class RefParameter
    {
        public string Column { get; set; }
        public string Operator { get; set; }
        public object Value { get; set; }
        public string Join { get; set; }
        public string Close { get; set; }
        public DbType Type { get; set; }
    }

    public class RefParameterCollection : List<RefParameter>
    {
        public void Add(string column, string op, object value, DbType type)
        {
            Add(column, op, value, "and", "", type);
        }

        public void Add(string column, string op, object value, string join, DbType type)
        {
            Add(column, op, value, join, "", type);
        }

        public void Add(string column, string op, object value, string join, string close, DbType type)
        {
            Add(new RefParameter { Column = column.Trim(), Operator = op.Trim().ToLower(), Value = value, Join = join, Close = close, Type = type });
        }

        /// <summary>The conditions joined with and/or (empty when none); their values are added to the command.</summary>
        public string ToSql(DbCommand cmd)
        {
            StringBuilder sb = new StringBuilder();
            foreach (RefParameter p in this)
            {
                if (sb.Length > 0) sb.Append(' ').Append(p.Join).Append(' ');
                sb.Append(p.Column).Append(' ');
                if (p.Operator == "in")
                {
                    List<string> names = new List<string>();
                    foreach (string item in Convert.ToString(p.Value).Split(','))
                    {
                        names.Add(AddValue(cmd, item.Trim(), p.Type));
                    }
                    sb.Append("in (").Append(string.Join(",", names)).Append(')');
                }
                else if (p.Operator == "is" || p.Operator == "is not")
                {
                    sb.Append(p.Operator).Append(" null");
                }
                else if (p.Operator == "like")
                {
                    sb.Append("like ").Append(AddValue(cmd, "%" + p.Value + "%", DbType.String));
                }
                else
                {
                    sb.Append(p.Operator).Append(' ').Append(AddValue(cmd, p.Value, p.Type));
                }
                sb.Append(p.Close);
            }
            return sb.ToString();
        }

        static string AddValue(DbCommand cmd, object value, DbType type)
        {
            DbParameter par = cmd.CreateParameter();
            par.ParameterName = "w" + cmd.Parameters.Count;
            par.DbType = type;
            par.Value = value == null ? DBNull.Value : DbHelper.ToDbValue(value, type);
            // text goes as an untyped literal, so that the database compares it with a column of any type
            if (type == DbType.String) ((Npgsql.NpgsqlParameter)par).NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Unknown;
            cmd.Parameters.Add(par);
            return "@" + par.ParameterName;
        }
    }
}
