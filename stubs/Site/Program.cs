// Stand-in for the maker's web site, which can't be had here: a small HttpListener server with
// the answers the program asks for. It accepts no licence key: IsPublicExchangePlace answers true
// only for the places that Data/Index.csv marks public.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Site
{
    public static class Program
    {
        static int _installExecutionId;

        static string DataFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data"); }
        }

        static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8080/";
            Start(prefix);
            Console.WriteLine("Site listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Answers on prefix from a background thread until the listener is stopped.
        /// </summary>
        public static HttpListener Start(string prefix)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Answer(listener.GetContext());
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            string path = context.Request.Url.AbsolutePath.TrimStart('/'), text = null;
            if (path == "InstallExecution")
            {
                text = "[{\"InstallExecutionId\":" + Interlocked.Increment(ref _installExecutionId) + "}]";
            }
            else if (path == "Home")
            {
                text = "<html><body><h1>Home</h1><p>Installation " + WebUtility.HtmlEncode(query["guid"]) + ", execution " + WebUtility.HtmlEncode(query["installExecutionId"])
                    + ", language " + WebUtility.HtmlEncode(query["language"]) + "</p></body></html>";
                context.Response.ContentType = "text/html; charset=utf-8";
            }
            else if (path == "IsPublicExchangePlace")
            {
                text = File.ReadLines(Path.Combine(DataFolder, "Index.csv")).Skip(1).Select(l => l.Split(';'))
                    .Any(f => f[0] == query["providerGUID"] && f[1] == query["internalCode"] && f[3] == "1") ? "true" : "false";
            }
            else if (path.StartsWith("Data/") && File.Exists(Path.Combine(DataFolder, Path.GetFileName(path))))
            {
                text = File.ReadAllText(Path.Combine(DataFolder, Path.GetFileName(path)));
            }
            context.Response.StatusCode = text == null ? 404 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(text ?? "Not found");
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
