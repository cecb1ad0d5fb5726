// Stand-in for the maker's NetLibrary.CustomIO (see README): its remote calls can't reach their
// servers here, so they answer with the error, without network I/O.
namespace NetLibrary
{
    public static class CustomIO
    {
        /// <summary>The body of a web request to url; rtnErr tells why there is none.</summary>
        public static string HttpRequest(string url, string method, ref string rtnErr)
        {
            rtnErr = "no network: " + method + " " + url + " was not sent";
            return "";
        }
    }
}
