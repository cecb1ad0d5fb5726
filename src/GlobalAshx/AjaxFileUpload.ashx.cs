/*
 * Accepts an uploaded file, records it through BaseService.SaveResource and writes JSON with the
 * new id, original name, relative URL and size. It then stores the file in a folder under the
 * application base, either as a PNG thumbnail at the requested width and height or unchanged. Only
 * the first file in the request is handled, and a request with no files gets the text "0".
 */
using System;
using System.Web;
using System.IO;
using System.Drawing;
using System.Web.Script.Serialization;
using System.Drawing.Imaging;
using TradeModel;
using TradeData;

namespace TradeManage.GlobalAshx
{
    /// <summary>
    /// AjaxFileUpload 的摘要说明
    /// </summary>
    public class AjaxFileUpload : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            HttpFileCollection files = context.Request.Files;
            // Query string values arrive already decoded; width and height are passed through
            // UrlDecode once more.
            string DirectoryName = context.Request.QueryString["DirectoryName"];
            string width = context.Server.UrlDecode(context.Request.QueryString["width"]);
            string height = context.Server.UrlDecode(context.Request.QueryString["height"]);

            if (string.IsNullOrEmpty(DirectoryName))
                DirectoryName = "ServerCookies";

            //返回web服务器上文件夹的物理路径。
            string baseDirectory = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
            // The trailing separator makes the prefix check below compare whole folder names, so a
            // base of "C:\site" cannot match "C:\site2\x".
            if (!baseDirectory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDirectory += Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments, so a DirectoryName such as "..\x" points outside
            // the base and is rejected with a 400.
            string virtualDirectory = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + DirectoryName);
            if (!(virtualDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar).StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase))
                throw new HttpException(400, "Invalid directory name.");
            if (!Directory.Exists(virtualDirectory))
                Directory.CreateDirectory(virtualDirectory);
            if (files.Count > 0)
            {
                // Lowercased and including the dot, or empty when the name has no extension.
                string ext = Path.GetExtension(files[0].FileName).ToLower();
                // A GUID name avoids collisions; the uploaded name is kept only in the record.
                string fileName = Guid.NewGuid().ToString()+ext;
                BaseService basesvc=new BaseService();
                JC_Resource resource = new JC_Resource();
                resource.FileUrl = DirectoryName + "/" + fileName;
                resource.FileName = files[0].FileName;
                resource.FileKeyWord = files[0].FileName;
                resource.ExtType = ext;
                resource.CreateTime = DateTime.Now;
                resource.FileSize = files[0].InputStream.Length.ToString();
                resource.InUserId = 0;
                resource.CompanyId = 0;
                // The record is saved and the JSON written before the file itself reaches disk.
                int id = basesvc.SaveResource(resource);
                var images = new
                {
                    Id=id,
                    fileName = files[0].FileName,
                    fileUrl = resource.FileUrl,
                    fileSize=files[0].InputStream.Length
                };
                JavaScriptSerializer js = new JavaScriptSerializer();
                string json = js.Serialize(images);
                context.Response.Write(json);
                // Both query values must be present; Convert.ToInt32 throws on a non-numeric or
                // empty value.
                if (width != null && height != null)
                {

                    //文件保存目录路径
                    String SaveFullPath = virtualDirectory + "/original_" + fileName;

                    //先将文件保存到本地路径
                    files[0].SaveAs(SaveFullPath);
                    // GetThumbnailImage requires this delegate, which never asks to abort.
                    Image.GetThumbnailImageAbort myCallback = new Image.GetThumbnailImageAbort(ThumbnailCallback);
                    Bitmap myBitmap = new Bitmap(SaveFullPath);
                    int thisWidth = Convert.ToInt32(width);
                    int thisHeight = Convert.ToInt32(height);
                    //进行压缩
                    Image myThumbnail = myBitmap.GetThumbnailImage(thisWidth, thisHeight, myCallback, IntPtr.Zero);

                    Bitmap resultMyThumbnail = new Bitmap(myThumbnail);

                    // The saved name keeps the uploaded extension although the content is written
                    // as PNG.
                    string imgSavePath = virtualDirectory + "/" + fileName;

                    resultMyThumbnail.Save(imgSavePath, System.Drawing.Imaging.ImageFormat.Png);

                    resultMyThumbnail.Dispose();
                    // Disposing the source bitmap releases its lock on the original file, which
                    // must happen before it is deleted.
                    myBitmap.Dispose();

                    //删除缓存中的原图
                    System.IO.File.Delete(SaveFullPath);

                }
                else
                {
                    //文件保存目录路径
                    string SaveFullPath = virtualDirectory + "/" + fileName;
                    //保存原图
                    files[0].SaveAs(SaveFullPath);

                }
                // Ends the response so that nothing else is written after the JSON.
                context.Response.End();

            }
            else
            {
                context.Response.Write("0");

            }

        }
        public bool ThumbnailCallback()
        {
            return false;
        }
        /// <summary>
        /// Returning false means a new handler instance serves each request.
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
