// Stand-in for the maker's NetLibrary.CustomIO (see README): its remote calls can't reach their
// servers here, so they answer with the error, without network I/O; OneWorld's API is answered by
// the stand-in in Express/OneWorldApi.cs.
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

        /// <summary>OneWorld's JSON answer to a request with the account's code and token; without them rtnErr tells why there is none.</summary>
        public static string OneWordHttpRequest(string url, string method, string code, string token, byte[] data, ref string rtnErr)
        {
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(token))
            {
                rtnErr = "401 unauthorized";
                return "";
            }
            return Express.OneWorldServer.Answer(url, method, data == null ? null : System.Text.Encoding.UTF8.GetString(data));
        }

        /// <summary>The labels of the parcels (processCodes=A|B in url) as a PDF file under the web root; returns its path from there, "" with rtnErr when none.</summary>
        public static string OneWordPdfHttpRequest(string url, string method, string code, string token, byte[] data, ref string rtnErr)
        {
            int at = url.IndexOf("processCodes=");
            string codes = at < 0 ? "" : url.Substring(at + "processCodes=".Length);
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty(token)) rtnErr = "401 unauthorized";
            else if (codes == "") rtnErr = "no parcels";
            else return Express.Label.Write("OneWorld", codes.Split('|'));
            return "";
        }
    }
}
