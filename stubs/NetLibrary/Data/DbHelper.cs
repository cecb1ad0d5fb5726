// Stand-in for the maker's database access in NetLibrary.Data, on PostgreSQL through Npgsql
// (see README). The connection string is "TradeDB" in the web site's Web.config.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Reflection;
using Npgsql;

namespace NetLibrary.Data
{
    public static class DbHelper
    {
        static readonly ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>> props = new ConcurrentDictionary<Type, Dictionary<string, PropertyInfo>>();
        static readonly ConcurrentDictionary<string, HashSet<string>> tables = new ConcurrentDictionary<string, HashSet<string>>();

        public static NpgsqlConnection Open()
        {
            NpgsqlConnection conn = new NpgsqlConnection(ConfigurationManager.ConnectionStrings["TradeDB"].ConnectionString);
            conn.Open();
            return conn;
        }

        /// <summary>A command over sql whose @p0, @p1 … are args; "{where}" in sql stands for the conditions of where (1=1 when none).</summary>
        static NpgsqlCommand Command(NpgsqlConnection conn, string sql, RefParameterCollection where, object[] args)
        {
            NpgsqlCommand cmd = new NpgsqlCommand("", conn);
            for (int i = 0; i < args.Length; i++)
            {
                cmd.Parameters.AddWithValue("p" + i, args[i] ?? DBNull.Value);
            }
            if (sql.Contains("{where}"))
            {
                string conds = where == null ? "" : where.ToSql(cmd);
                sql = sql.Replace("{where}", conds == "" ? "1=1" : "(" + conds + ")");
            }
            cmd.CommandText = sql;
            return cmd;
        }

        public static List<T> Query<T>(string sql, params object[] args) where T : new()
        {
            return Query<T>(sql, null, args);
        }

        public static List<T> Query<T>(string sql, RefParameterCollection where, params object[] args) where T : new()
        {
            using (NpgsqlConnection conn = Open())
            using (NpgsqlCommand cmd = Command(conn, sql, where, args))
            using (IDataReader reader = cmd.ExecuteReader())
            {
                return Map<T>(reader);
            }
        }

        /// <summary>One page of sql ordered by orderBy (by its first column when empty; pageIndex from 1), with the count of all its rows.</summary>
        public static List<T> QueryPage<T>(string sql, RefParameterCollection where, string orderBy, int pageIndex, int pageSize, out int total, params object[] args) where T : new()
        {
            total = Convert.ToInt32(Scalar("select count(*) from (" + sql + ") t", where, args));
            if (string.IsNullOrWhiteSpace(orderBy)) orderBy = "1";
            return Query<T>(sql + " order by " + orderBy + " limit " + Math.Max(pageSize, 0) + " offset " + Math.Max(pageIndex - 1, 0) * pageSize, where, args);
        }

        public static T First<T>(string sql, params object[] args) where T : class, new()
        {
            return Query<T>(sql, null, args).FirstOrDefault();
        }

        public static object Scalar(string sql, params object[] args)
        {
            return Scalar(sql, null, args);
        }

        public static object Scalar(string sql, RefParameterCollection where, params object[] args)
        {
            using (NpgsqlConnection conn = Open())
            using (NpgsqlCommand cmd = Command(conn, sql, where, args))
            {
                object o = cmd.ExecuteScalar();
                return o == DBNull.Value ? null : o;
            }
        }

        public static int Execute(string sql, params object[] args)
        {
            using (NpgsqlConnection conn = Open())
            using (NpgsqlCommand cmd = Command(conn, sql, null, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static DataSet DataSet(string sql, params object[] args)
        {
            return DataSet(sql, null, args);
        }

        public static DataSet DataSet(string sql, RefParameterCollection where, params object[] args)
        {
            using (NpgsqlConnection conn = Open())
            using (NpgsqlCommand cmd = Command(conn, sql, where, args))
            {
                DataSet ds = new DataSet();
                new NpgsqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }

        /// <summary>Inserts entity into table when its key is empty, else updates that row; the columns are its properties of the same names that are not null. Returns the key; entity is left as it is.</summary>
        public static int Save<T>(T entity, string table, string key)
        {
            HashSet<string> columns = Columns(table);
            Dictionary<string, PropertyInfo> map = Properties(typeof(T));
            PropertyInfo keyProp = map[key];
            int id = Convert.ToInt32(keyProp.GetValue(entity) ?? 0);
            // what is empty is left out: a new row takes the table's defaults, a row changed keeps what it had
            var values = map.Values.Where(p => columns.Contains(p.Name.ToLower()) && !p.Name.Equals(key, StringComparison.OrdinalIgnoreCase))
                .Select(p => new { p, value = p.GetValue(entity) }).Where(v => v.value != null).ToList();
            List<PropertyInfo> list = values.Select(v => v.p).ToList();
            object[] args = values.Select(v => v.value).Concat(new object[] { id }).ToArray();
            string sql;
            if (id != 0 && list.Count == 0)
            {
                return id;
            }
            if (id == 0)
            {
                sql = "insert into " + table + (list.Count == 0 ? " default values" : " (" + string.Join(",", list.Select(p => p.Name)) + ") values ("
                    + string.Join(",", list.Select((p, i) => "@p" + i)) + ")") + " returning " + key;
            }
            else
            {
                sql = "update " + table + " set " + string.Join(",", list.Select((p, i) => p.Name + "=@p" + i))
                    + " where " + key + "=@p" + list.Count + " returning " + key;
            }
            return Convert.ToInt32(Scalar(sql, args) ?? 0);
        }

        static HashSet<string> Columns(string table)
        {
            return tables.GetOrAdd(table.ToLower(), t => new HashSet<string>(
                Query<ColumnName>("select column_name as Name from information_schema.columns where table_name=@p0", t).Select(c => c.Name)));
        }

        class ColumnName { public string Name { get; set; } }

        static Dictionary<string, PropertyInfo> Properties(Type type)
        {
            return props.GetOrAdd(type, t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase));
        }

        /// <summary>Rows to entities: each column goes to the property of its name, whatever its case.</summary>
        public static List<T> Map<T>(IDataReader reader) where T : new()
        {
            Dictionary<string, PropertyInfo> map = Properties(typeof(T));
            PropertyInfo[] cols = new PropertyInfo[reader.FieldCount];
            for (int i = 0; i < cols.Length; i++)
            {
                map.TryGetValue(reader.GetName(i), out cols[i]);
            }
            List<T> list = new List<T>();
            while (reader.Read())
            {
                T item = new T();
                for (int i = 0; i < cols.Length; i++)
                {
                    if (cols[i] != null && !reader.IsDBNull(i))
                    {
                        cols[i].SetValue(item, ChangeType(reader.GetValue(i), cols[i].PropertyType));
                    }
                }
                list.Add(item);
            }
            return list;
        }

        public static object ChangeType(object value, Type type)
        {
            if (value == null || value == DBNull.Value) return null;
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsInstanceOfType(value)) return value;
            if (t == typeof(bool) && !(value is string)) return Convert.ToInt32(value) != 0;
            if (t == typeof(string)) return Convert.ToString(value);
            return Convert.ChangeType(value, t);
        }

        public static object ToDbValue(object value, DbType type)
        {
            switch (type)
            {
                case DbType.Boolean: return Convert.ToBoolean(value);
                case DbType.Int32: return Convert.ToInt32(value);
                case DbType.Int64: return Convert.ToInt64(value);
                case DbType.Decimal: return Convert.ToDecimal(value);
                case DbType.Double: return Convert.ToDouble(value);
                case DbType.Date:
                case DbType.DateTime: return Convert.ToDateTime(value);
                case DbType.String: return Convert.ToString(value);
                default: return value;
            }
        }
    }
}
