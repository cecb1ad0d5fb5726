using System.Net;
using Xunit;

namespace TradeManage.Tests
{
    public class PagesTests
    {
        [Theory]
        [InlineData("Login.aspx")]
        [InlineData("Index.aspx")]
        [InlineData("Error.aspx")]
        [InlineData("ForGetPwd.aspx")]
        [InlineData("UserBook.aspx")]
        [InlineData("UserWork.aspx")]
        [InlineData("Ceshi.aspx")]
        public void PageOpens(string page)
        {
            Assert.Equal(HttpStatusCode.OK, Client.LogIn().Get(page).StatusCode);
        }
    }
}
