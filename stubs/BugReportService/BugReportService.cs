// Stand-in for the bug-report web service that PELVAVAN's BugReportSender posts to.
// It takes multipart/form-data reports on an HttpListener prefix, keeps each one (its fields and the
// attached file) in a folder of its own, and answers "OK" to a report that carries buginfo, an error
// text otherwise.
// Usage: BugReportService.exe <prefix> [folder]   e.g. BugReportService.exe http://127.0.0.1:8080/ reports
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace BugReportService
{
    public class BugReportService
    {
        private readonly HttpListener listener_ = new HttpListener();
        private readonly string folder_;
        private int count_;

        public BugReportService(string prefix, string folder)
        {
            listener_.Prefixes.Add(prefix);
            folder_ = folder;
        }

        public void Start()
        {
            listener_.Start();
            new Thread(serve_) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener_.Close();
        }

        private void serve_()
        {
            while (listener_.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener_.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                string answer;
                try
                {
                    answer = keepReport_(context.Request) ? "OK" : "Error: the report has no buginfo.";
                }
                catch (Exception ex)
                {
                    answer = "Error: " + ex.Message;
                }

                byte[] body = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = "OK" == answer ? 200 : 400;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Saves the report as fields.txt (name=value lines) plus the attached file, in a new
        /// subfolder; false, and nothing saved, when buginfo is missing or empty.
        /// </summary>
        private bool keepReport_(HttpListenerRequest request)
        {
            string contentType = request.ContentType ?? "";
            int at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
            {
                return false;
            }

            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }

            var fields = new Dictionary<string, string>();
            string fileName = null;
            byte[] fileBytes = null;

            byte[] delimiter = Encoding.ASCII.GetBytes("--" + contentType.Substring(at + 9).Trim('"'));
            List<int> starts = find_(body, delimiter);
            for (int i = 0; i + 1 < starts.Count; i++)
            {
                int begin = starts[i] + delimiter.Length + 2;
                int end = starts[i + 1] - 2;
                int headerEnd = find_(body, Encoding.ASCII.GetBytes("\r\n\r\n"), begin).FirstOrDefault();
                if (headerEnd <= 0 || headerEnd > end)
                {
                    continue;
                }

                string headers = Encoding.UTF8.GetString(body, begin, headerEnd - begin);
                byte[] value = body.Skip(headerEnd + 4).Take(end - headerEnd - 4).ToArray();
                string name = attribute_(headers, "name");
                string file = attribute_(headers, "filename");

                if (null != file)
                {
                    fileName = Path.GetFileName(file);
                    fileBytes = value;
                }
                else if (null != name)
                {
                    fields[name] = Encoding.UTF8.GetString(value);
                }
            }

            string bugInfo;
            if (!fields.TryGetValue("buginfo", out bugInfo) || 0 == bugInfo.Trim().Length)
            {
                return false;
            }

            string reportFolder = Path.Combine(folder_, string.Format("report_{0:yyyyMMdd_HHmmss}_{1}", DateTime.Now, Interlocked.Increment(ref count_)));
            Directory.CreateDirectory(reportFolder);
            File.WriteAllLines(Path.Combine(reportFolder, "fields.txt"), fields.Select(pair => pair.Key + "=" + pair.Value));
            if (!string.IsNullOrEmpty(fileName))
            {
                File.WriteAllBytes(Path.Combine(reportFolder, fileName), fileBytes);
            }
            return true;
        }

        private static string attribute_(string headers, string attribute)
        {
            string marker = " " + attribute + "=\"";
            int at = headers.IndexOf(marker, StringComparison.Ordinal);
            if (at < 0)
            {
                return null;
            }
            at += marker.Length;
            return headers.Substring(at, headers.IndexOf('"', at) - at);
        }

        private static List<int> find_(byte[] data, byte[] pattern, int from = 0)
        {
            var found = new List<int>();
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    found.Add(i);
                    i += pattern.Length - 1;
                }
            }
            return found;
        }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Usage: BugReportService.exe <prefix> [folder]   e.g. http://127.0.0.1:8080/ reports");
                return 1;
            }

            var service = new BugReportService(args[0], args.Length > 1 ? args[1] : "reports");
            service.Start();
            Console.WriteLine("Listening on {0}; press Enter to stop.", args[0]);
            if (null == Console.ReadLine())
            {
                // No console input (started in the background): serve until the process is ended.
                Thread.Sleep(Timeout.Infinite);
            }
            service.Stop();
            return 0;
        }
    }
}
