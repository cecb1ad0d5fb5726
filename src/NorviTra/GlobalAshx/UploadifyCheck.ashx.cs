/*
 * Answers every request with the plain text "0", whatever was sent, and asks for a new handler
 * instance each time.
 */
using System.Web;

namespace NorviTra.GlobalAshx
{
    /// <summary>
    /// UploadifyCheck 的摘要说明
    /// </summary>
    public class UploadifyCheck : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.Write("0");
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
