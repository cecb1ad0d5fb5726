/*
 * Takes one uploaded image from the "imgFile" form field, saves it in a folder under the
 * application root, and replies with a small JSON object. ProcessRequest checks in order that a
 * file is present, that the folder stays inside the root, then the size, then the extension. A
 * failed check goes through showError, and its Response.End stops the request, so no later step
 * runs. On success it writes the file under a time-stamped name and returns error 0 with a
 * relative URL. On failure it returns error 1 with a message.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Services;
using System.IO;
using System.Web.Script.Serialization;


namespace NorviTra.GlobalAshx
{
    /// <summary>
    /// UploadHandler 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class KindeditorUpload : IHttpHandler
    {
        /// <summary>
        /// 文件保存目录路径
        /// </summary>
        private String savePath="attached";
        /// <summary>
        /// 文件允许格式
        /// </summary>
        private String fileTypes = "gif,jpg,jpeg,png,bmp,swf";
        /// <summary>
        /// 文件大小限制，单位字节
        /// </summary>
        private int maxSize = 100000000;
        public void ProcessRequest(HttpContext context)
        {
            HttpPostedFile imgFile = context.Request.Files["imgFile"];
            if (imgFile == null)
            {
                // Response.End in showError ends the request here, so a missing file never reaches
                // the FileName read below.
                showError(context, "请选择文件。");
            }
            //文件保存目录路径
            string DirectoryName = context.Request.QueryString["DirectoryName"];//上传到的文件夹，如St,Pitc,Pp
            if (string.IsNullOrEmpty(DirectoryName))
            {
                DirectoryName = "attached";
            }
            // The folder name comes from the query string and falls back to "attached", then is
            // joined onto the base directory by plain concatenation.
            savePath = AppDomain.CurrentDomain.BaseDirectory + DirectoryName;
            // Checked before CreateDirectory, so no folder is created outside the application
            // root.
            if (!IsUnderBaseDirectory(savePath))
            {
                showError(context, "上传目录不正确。");
            }

            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }

            //检查文件大小及格式
            String fileName = imgFile.FileName;
            // The extension keeps its dot and is lowercased, so "Photo.JPG" gives ".jpg"; a name
            // with no extension gives an empty string, which is refused below.
            String fileExt = System.IO.Path.GetExtension(fileName).ToLower();

            //检查文件大小
            if (imgFile.InputStream == null || imgFile.InputStream.Length > maxSize)
            {
                // Also reached when the stream is missing; the whole stream length is compared
                // against maxSize, which is in bytes.
                showError(context, "大小超过限制。");
            }

            //检查扩展名
            if (String.IsNullOrEmpty(fileExt) ||
                Array.IndexOf(fileTypes.Split(','), fileExt.Substring(1).ToLower()) == -1)
            {
                // The dot is removed before the lookup, so ".jpg" is matched as "jpg" against the
                // comma-split fileTypes list.
                showError(context, "上传文件扩展名是不允许的扩展名。");
            }

            //重命名文件
            String newFileName = DateTime.Now.ToString("yyyyMMddHHmmss_ffff", System.Globalization.DateTimeFormatInfo.InvariantInfo) + fileExt;
            // The stored name is built only from the time stamp and the checked extension, so the
            // client's own file name never becomes part of the disk path.
            String filePath = savePath + "/" + newFileName;
            //移动文件
            imgFile.SaveAs(filePath);
            // Relative URL for the client, formed from one level up, then the chosen folder, then
            // the new name.
            String fileUrl = "../" + DirectoryName + "/" + newFileName;
            Hashtable hash = new Hashtable();
            hash["error"] = 0;
            hash["url"] = fileUrl;

            // Same text/html JSON shape as showError, with error 0 and the URL instead of a
            // message.
            context.Response.AddHeader("Content-Type", "text/html; charset=UTF-8");
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            String result = serializer.Serialize(hash);
            context.Response.Write(result);
            context.Response.End();
        }

        /// <summary>
        /// Both paths go through GetFullPath, which resolves ".." segments, and each gets a
        /// trailing separator before a case-insensitive prefix test. With base "D:\site\",
        /// "D:\site\attached" becomes "D:\site\attached\" and passes. "D:\site\..\other" resolves
        /// to "D:\other\" and fails. The trailing separator also rejects a sibling: "D:\siteX\"
        /// does not start with "D:\site\".
        /// </summary>
        private static bool IsUnderBaseDirectory(string path)
        {
            string separator = Path.DirectorySeparatorChar.ToString();
            string baseDir = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            if (!baseDir.EndsWith(separator))
            {
                baseDir += separator;
            }
            string fullPath = Path.GetFullPath(path);
            if (!fullPath.EndsWith(separator))
            {
                fullPath += separator;
            }
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Writes {"error":1,"message":...} as text/html and ends the response, so callers in
        /// ProcessRequest need no return after calling it.
        /// </summary>
        private void showError(HttpContext context, string message)
        {
            Hashtable hash = new Hashtable();
            hash["error"] = 1;
            hash["message"] = message;
            context.Response.AddHeader("Content-Type", "text/html; charset=UTF-8");
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            String result = serializer.Serialize(hash);
            context.Response.Write(result);
            context.Response.End();
        }
        /// <summary>
        /// False makes ASP.NET create a new handler for each request, so the savePath field set in
        /// ProcessRequest is never shared between requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
