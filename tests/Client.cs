using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TradeManage.Tests
{
    /// <summary>Calls the running program as its pages do: JSON posts with the session cookie.</summary>
    public class Client
    {
        public static readonly string Root = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/";
        readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Root) };

        /// <summary>A client logged in through /UserService.asmx/Login (the seeded administrator by default).</summary>
        public static Client LogIn(string user = "admin", string password = "admin123")
        {
            Client c = new Client();
            Assert.True((bool)c.Call("UserService.asmx/Login", new { UserName = user, PassWord = password }));
            return c;
        }

        /// <summary>The "d" of the answer; a failed call throws with the service's message.</summary>
        public JToken Call(string path, object args = null)
        {
            HttpResponseMessage r = Post(path, args);
            string body = r.Content.ReadAsStringAsync().Result;
            if (!r.IsSuccessStatusCode) throw new Exception((string)JObject.Parse(body)["Message"] ?? body);
            return JObject.Parse(body)["d"];
        }

        public HttpResponseMessage Post(string path, object args = null)
        {
            StringContent content = new StringContent(JsonConvert.SerializeObject(args ?? new { }), Encoding.UTF8, "application/json");
            return http.PostAsync(path, content).Result;
        }

        public HttpResponseMessage Get(string path)
        {
            return http.GetAsync(path).Result;
        }

        /// <summary>Runs SQL on the program's database, for setting up and reading back; returns the first value.</summary>
        public static object Sql(string sql, params object[] args)
        {
            using (NpgsqlConnection conn = new NpgsqlConnection("Host=127.0.0.1;Port=5433;Database=trade;Username=trade;Password=trade"))
            {
                conn.Open();
                NpgsqlCommand cmd = new NpgsqlCommand(sql, conn);
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("p" + i, args[i]);
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>Runs SQL that returns an integer (an id, a count).</summary>
        public static int SqlInt(string sql, params object[] args)
        {
            return Convert.ToInt32(Sql(sql, args));
        }

        /// <summary>Writes rows (the first names the columns) as an Excel file under the web root; returns its path from there.</summary>
        public static string SaveExcel(bool xlsx, params string[][] rows)
        {
            NPOI.SS.UserModel.IWorkbook book = xlsx ? (NPOI.SS.UserModel.IWorkbook)new NPOI.XSSF.UserModel.XSSFWorkbook() : new NPOI.HSSF.UserModel.HSSFWorkbook();
            NPOI.SS.UserModel.ISheet sheet = book.CreateSheet("s");
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++)
                    (sheet.GetRow(r) ?? sheet.CreateRow(r)).CreateCell(c).SetCellValue(rows[r][c]);
            string name = "ServerCookies/" + Guid.NewGuid().ToString("N") + (xlsx ? ".xlsx" : ".xls");
            string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src", name);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            using (System.IO.FileStream fs = System.IO.File.Create(path)) book.Write(fs);
            return name;
        }

        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }
    }
}
