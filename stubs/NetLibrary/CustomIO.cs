// Stand-in for the maker's NetLibrary.CustomIO (see README): its remote calls can't reach their
// servers here and make no network I/O. HttpRequest answers with a file placed for the URL under the
// web root's App_Data/HttpRequest/, named by the URL without its scheme, each character other than a
// letter, digit, '.' or '-' made '_' (http://a.com/x?p=1 -> a.com_x_p_1), and with the error when there
// is none; OneWorld's API is answered by the stand-in in Express/OneWorldApi.cs.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace NetLibrary
{
    public static class CustomIO
    {
        /// <summary>The body of a web request to url: the file placed for it (see above); rtnErr tells why there is none.</summary>
        public static string HttpRequest(string url, string method, ref string rtnErr)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "HttpRequest", Regex.Replace(Regex.Replace(url, "^[A-Za-z]+://", ""), "[^A-Za-z0-9.-]", "_"));
            if (File.Exists(path)) return File.ReadAllText(path);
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
