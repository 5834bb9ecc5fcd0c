// 代替正式的网站：公告页 /SUI/Notice.aspx、新闻页 /news/N.html、策略图 /strategy/*.png、更新包 /soft.zip，按 URL 路径送出数据目录 www 下的文件
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace ZALVETIA.Server
{
    static class HttpFiles
    {
        private static readonly Dictionary<string, string> types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".aspx", "text/html; charset=utf-8" },
            { ".html", "text/html; charset=utf-8" },
            { ".zip", "application/zip" },
            { ".png", "image/png" },
        };

        public static void Start(string prefix, string root)
        {
            root = Path.GetFullPath(root) + Path.DirectorySeparatorChar;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(state => Serve(context, root));
                }
            }) { IsBackground = true }.Start();
            Console.WriteLine(prefix + " " + root);
        }

        private static void Serve(HttpListenerContext context, string root)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                string type;
                if (!path.StartsWith(root, StringComparison.Ordinal))
                {
                    response.StatusCode = 403;
                }
                else if (!File.Exists(path))
                {
                    response.StatusCode = 404;
                }
                else
                {
                    byte[] bytes = File.ReadAllBytes(path);
                    response.ContentType = types.TryGetValue(Path.GetExtension(path), out type) ? type : "application/octet-stream";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                response.Close();
            }
        }
    }
}
