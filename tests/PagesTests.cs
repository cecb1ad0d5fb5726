/*
 * Finds every code-behind page under the source folder, turns each file path into a relative page
 * URL, and requires a logged-in client to get HTTP 200 for all of them.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace TradeManage.Tests
{
    public class PagesTests
    {
        [Fact]
        public void EveryPageOpens()
        {
            string src = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src"));
            // Substring drops the folder prefix, its separator and the trailing ".cs", so a file
            // at Shop/List.aspx.cs becomes Shop/List.aspx.
            string[] pages = Directory.GetFiles(src, "*.aspx.cs", SearchOption.AllDirectories)
                .Select(f => f.Substring(src.Length + 1, f.Length - src.Length - 4).Replace('\\', '/')).ToArray();
            Assert.True(pages.Length > 70);
            Client c = Client.LogIn();
            Assert.Empty(pages.Where(p => c.Get(p).StatusCode != HttpStatusCode.OK));
        }
    }
}
