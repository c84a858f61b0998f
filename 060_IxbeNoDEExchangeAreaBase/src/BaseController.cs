/*
 * Controller base class that reads incoming request bodies, undoing gzip or deflate compression,
 * and compresses action responses for clients that accept it. GetRequestBody reads the whole input
 * stream and passes the bytes and the Content-Encoding header to Decompress. It then decodes the
 * result with the caller's encoding. Any failure is logged and yields an empty string. After each
 * action, OnActionExecuted wraps Response.Filter in a compressing stream chosen from
 * Accept-Encoding.
 */
using IxbeNo.DE.Utils;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;

namespace IxbeNo.DE.Exchange.Area.Base
{
    public class BaseController : Controller
    {
        /// <summary>
        /// 从Request中读取Json字符串。
        /// 若Request的Content-Encoding指定的是 gzip/deflate，则进行解压缩
        /// </summary>
        public string GetRequestBody(Encoding encoding)
        {
            try
            {
                // The buffer is sized to the full stream length. Rewinding to position 0 lets the
                // body be read even if earlier code already moved the stream position.
                byte[] btRead = new byte[Request.InputStream.Length];
                Request.InputStream.Seek(0, System.IO.SeekOrigin.Begin);
                Request.InputStream.Read(btRead, 0, btRead.Length);

                // The header may be null, in which case Decompress returns the bytes unchanged.
                string contentEncoding = Request.Headers["Content-Encoding"];
                return encoding.GetString(Decompress(btRead, contentEncoding));
            }
            catch (Exception ex)
            {
                // Any exception, including one from malformed compressed data, is logged and
                // turned into an empty string instead of propagating.
                LogHelper.WriteInfoLog("BaseController", string.Format("GetRequestBody.EX:{0},{1}", ex.Message, ex.StackTrace));
                return string.Empty;
            }
        }

        public byte[] Decompress(byte[] data, string encod)
        {
            if (string.IsNullOrEmpty(encod))
            {
                return data;
            }
            using (MemoryStream ms = new MemoryStream(data))
            {
                System.IO.Stream zip = null;
                try
                {
                    // Matching is a case-insensitive substring test, so gzip wins when both
                    // encodings are listed.
                    if (encod.ToLower().Contains("gzip"))
                    {
                        zip = new GZipStream(ms, System.IO.Compression.CompressionMode.Decompress);
                    }
                    else if (encod.ToLower().Contains("deflate"))
                    {
                        zip = new DeflateStream(ms, System.IO.Compression.CompressionMode.Decompress);
                    }
                    else
                    {
                        // Unrecognised encodings return the raw bytes, and the finally block then
                        // sees zip as null.
                        return data;
                    }
                    using (MemoryStream msreader = new MemoryStream())
                    {
                        byte[] buffer = new byte[512];
                        int offset = 0;
                        // Read returns 0 at end of stream. For example, 1300 decompressed bytes
                        // arrive as chunks of 512, 512 and 276.
                        while ((offset = zip.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            msreader.Write(buffer, 0, offset);
                        }
                        return msreader.ToArray();
                    }
                }
                finally
                {
                    // Closing in finally releases the decompressor even when Read throws partway.
                    if (zip != null)
                    {
                        zip.Close();
                    }
                }
            }
        }

        protected override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            string acceptEncoding = filterContext.HttpContext.Request.Headers["Accept-Encoding"];
            if (!string.IsNullOrEmpty(acceptEncoding))
            {
                acceptEncoding = acceptEncoding.ToLower();
                var response = filterContext.HttpContext.Response;
                //判断浏览器客户端是否支持gzip
                //若支持gzip，则使用GZipStream压缩，使用gzip压缩让页面请求更快
                if (acceptEncoding.Contains("gzip"))
                {
                    //使用GZipStream进行压缩
                    response.AppendHeader("Content-encoding", "gzip");
                    // The header and the filter are set together so the client knows to decode the
                    // compressed bytes written after this point.
                    response.Filter = new GZipStream(response.Filter, CompressionMode.Compress);
                }
                //判断浏览器客户端是否支持deflate
                //若支持deflate，则使用DeflateStream压缩，使用DeflateStream压缩让页面请求更快
                else if (acceptEncoding.Contains("deflate"))
                {
                    //使用DeflateStream进行压缩
                    response.AppendHeader("Content-encoding", "deflate");
                    response.Filter = new DeflateStream(response.Filter, CompressionMode.Compress);
                }
            }
            // The base handler runs only after the response filter has been replaced.
            base.OnActionExecuted(filterContext);
        }
    }
}
