/*
 * Drives two ASP.NET pages over plain HTTP. The WeChat tests sign a callback URL, check the echo
 * handshake and its rejection, then post a text message and a menu click and check the XML
 * replies. The buy-records test writes JSON pages into App_Data/HttpRequest under names built from
 * the product URL and page number, presses Button1 on _17Track.aspx, and checks which record ids
 * were saved for DetailId 3.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace TradeManage.Tests
{
    /// <summary>The WeChat callback page and the buy-records fetch of _17Track.aspx.</summary>
    public class PageCallbackTests
    {
        readonly HttpClient http = new HttpClient { BaseAddress = new Uri(Client.Root) };

        /// <summary>
        /// WeChat signing sorts token, timestamp and nonce, joins them, hashes with SHA-1 and
        /// writes lowercase hex.
        /// </summary>
        static string Signed(string timestamp, string nonce)
        {
            string[] parts = { "YOUR_TOKEN", timestamp, nonce };
            // An ordinal sort is needed; a culture-aware sort could order the parts differently
            // and break the hash.
            Array.Sort(parts, StringComparer.Ordinal);
            string sha = string.Concat(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(string.Concat(parts))).Select(b => b.ToString("x2")));
            return "WeiXin/weixin_api.aspx?signature=" + sha + "&timestamp=" + timestamp + "&nonce=" + nonce;
        }

        string PostXml(string url, string xml)
        {
            return http.PostAsync(url, new StringContent(xml, Encoding.UTF8, "text/xml")).Result.Content.ReadAsStringAsync().Result;
        }

        [Fact]
        public void WeChatCallback()
        {
            string url = Signed("1438313663", "80512");
            // A valid signature makes the page return echoStr unchanged.
            Assert.Equal("echo1", http.GetStringAsync(url + "&echoStr=echo1").Result);
            // A "0" after "signature=" breaks the hash, so the page returns HTML instead of the
            // echo.
            Assert.StartsWith("<!DOCTYPE html>", http.GetStringAsync(url.Replace("signature=", "signature=0") + "&echoStr=echo2").Result);

            string from = "<xml><ToUserName><![CDATA[gh_me]]></ToUserName><FromUserName><![CDATA[fan1]]></FromUserName><CreateTime>1438313663</CreateTime>";
            string text = PostXml(url, from + "<MsgType><![CDATA[text]]></MsgType><Content><![CDATA[金牛座]]></Content><MsgId>1</MsgId></xml>");
            // The reply swaps sender and receiver.
            Assert.StartsWith("<xml><ToUserName><![CDATA[fan1]]></ToUserName><FromUserName><![CDATA[gh_me]]></FromUserName>", text);
            Assert.Contains("<Content><![CDATA[2014年整体而言，财富有赚有赔", text);
            string ev = PostXml(url, from + "<MsgType><![CDATA[event]]></MsgType><Event><![CDATA[CLICK]]></Event><EventKey><![CDATA[V1001_About]]></EventKey></xml>");
            // A CLICK event with key V1001_About gets a fixed text reply with FuncFlag 0.
            Assert.EndsWith("<MsgType><![CDATA[text]]></MsgType><Content><![CDATA[宁波汇众信息科技是一家专门从事软硬件开发，系统集成的高新技术公司]]></Content><FuncFlag>0</FuncFlag></xml>", ev);
        }

        [Fact]
        public void BuyRecordsFetch()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/App_Data/HttpRequest");
            Directory.CreateDirectory(dir);
            Func<int, string> file = i => Path.Combine(dir, "www.aliexpress.com_cross-domain_detailevaluationproduct_index.html_productId_32407936320_type_default_page_" + i + "___1438313663352");
            string u = Client.Unique("r");
            // Each record id is u plus a suffix, dated daysAgo days before today.
            Func<string, int, string> rec = (id, daysAgo) => "{\"id\":\"" + u + id + "\",\"memberid\":\"m\",\"name\":\"n\",\"price\":2.5,\"quantity\":1,\"countryName\":\"US\",\"date\":\"" + DateTime.Today.AddDays(-daysAgo).ToString("yyyy-MM-dd") + " 10:00\"}";
            Action<int, string[]> page = (i, recs) => File.WriteAllText(file(i), "{\"records\":[" + string.Join(",", recs) + "]}");
            // The saved ids are ordered, and reading from the tenth character should leave just
            // the suffixes the asserts expect.
            Func<string> saved = () => (string)Client.Sql("select string_agg(substr(rid, 10), ',' order by rid) from CP_ProductCompareRecord where DetailId=3 and rid like @p0", u + "%");
            try
            {
                page(1, new[] { rec("a", 1), rec("b", 2) });
                page(2, new[] { rec("c", 3), rec("old", 100), rec("d", 4) });
                PressButton1();
                // Page 2 stops at the 100-day-old record, so d is skipped even though it is
                // recent.
                Assert.Equal("a,b,c", saved());

                page(1, new[] { rec("e", 1) });
                page(2, new string[0]);
                page(3, new[] { rec("f", 1) });
                PressButton1();
                // The empty page 2 ends the fetch, so f on page 3 is never read; e is added and
                // earlier rows stay.
                Assert.Equal("a,b,c,e", saved());
            }
            finally
            {
                // The pages are removed even when an assert fails.
                for (int i = 1; i <= 3; i++) File.Delete(file(i));
            }
        }

        /// <summary>
        /// Posts the form back with its hidden __ fields, such as view state, plus Button1, as an
        /// ASP.NET postback needs.
        /// </summary>
        void PressButton1()
        {
            string form = http.GetStringAsync("_17Track.aspx").Result;
            var fields = new Dictionary<string, string> { { "Button1", "Button1" } };
            // The pattern expects the attributes in name, id, value order.
            foreach (Match m in Regex.Matches(form, "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\""))
                fields[m.Groups[1].Value] = System.Net.WebUtility.HtmlDecode(m.Groups[2].Value);
            Assert.True(http.PostAsync("_17Track.aspx", new FormUrlEncodedContent(fields)).Result.IsSuccessStatusCode);
        }
    }
}
