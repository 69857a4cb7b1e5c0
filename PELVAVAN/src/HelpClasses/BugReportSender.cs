/*
 * Sends a bug report as a hand-built multipart/form-data POST. Send wraps HttpUploadBug and turns
 * any exception into false. HttpUploadBug writes the form fields, then one file part, then the
 * closing boundary, and reports success only when the server answers with the body OK.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace PELVAVAN.HelpClasses
{
    class BugReportSender
    {
        /// <summary>
        /// Отправляет баг-репорт на сервер
        /// </summary>
        /// <param name="URL">Адрес сервера</param>
        /// <param name="values">Дополнительные данные</param>
        /// <param name="filePath">Путь к прилагаемому файлу</param>
        /// <returns></returns>
        internal static bool Send(string URL, NameValueCollection values, string filePath)
        {
            bool result = false;

            try
            {
                // The file part is always named attached_file and labelled application/zip,
                // whatever the file holds. Errors thrown anywhere in the upload, such as a null
                // values collection or a failed connection, end up in the catch below.
                result = HttpUploadBug(URL, filePath, "attached_file", "application/zip", values);
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Загружает баг-репорт на сервер
        /// </summary>
        /// <param name="url">Адрес сервера</param>
        /// <param name="file">Полный путь к файлу</param>
        /// <param name="paramName">Наименование параметра для отправляемого файла (на сервере будет использоваться как $_FILES[paramName])</param>
        /// <param name="contentType">Формат файла</param>
        /// <param name="nvc">Дополнительные параметры для отправки на сервер</param>
        /// <returns></returns>
        private static bool HttpUploadBug(string url, string file, string paramName, string contentType, NameValueCollection nvc)
        {
            // The boundary is built from the current tick count in hex, so it differs between
            // calls, and every delimiter written below repeats it.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            // Each delimiter starts with CRLF, and that CRLF also ends the previous part's
            // content, so parts need no trailing newline of their own.
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            // This ServicePointManager setting applies to the whole process, so it also holds for
            // every later HttpWebRequest. The body is sent without waiting for a 100-Continue
            // reply.
            ServicePointManager.Expect100Continue = false;

            HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(url);
            // When the system has a proxy, the request goes through it using the user's default
            // network credentials.
            IWebProxy proxy = WebRequest.GetSystemWebProxy();
            if (proxy != null)
            {
                wr.Proxy = proxy;
                wr.Credentials = CredentialCache.DefaultNetworkCredentials;
                wr.UseDefaultCredentials = true;
            }

            wr.ContentType = "multipart/form-data; boundary=" + boundary;
            wr.Method = "POST";
            wr.KeepAlive = true;
            wr.Credentials = System.Net.CredentialCache.DefaultCredentials;

            // The request stream and the file are closed even when a write fails.
            using (Stream rs = wr.GetRequestStream())
            {
                string formDataTemplate = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                // Each key/value pair becomes its own UTF-8 part. For example, key user and value
                // Ann give Content-Disposition: form-data; name="user", then a blank line, then
                // Ann.
                foreach (string key in nvc.Keys)
                {
                    rs.Write(boundarybytes, 0, boundarybytes.Length);
                    string formitem = string.Format(formDataTemplate, key, nvc[key]);
                    byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                    rs.Write(formitembytes, 0, formitembytes.Length);
                }

                rs.Write(boundarybytes, 0, boundarybytes.Length);

                string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";
                string header = string.Format(headerTemplate, paramName, Path.GetFileName(file), contentType);
                byte[] headerbytes = System.Text.Encoding.UTF8.GetBytes(header);
                rs.Write(headerbytes, 0, headerbytes.Length);

                // The file part's headers are already written, so a null, empty or missing path
                // still sends an empty file part instead of skipping it.
                if (file != null && file.Length > 0 && File.Exists(file))
                {
                    using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                    {
                        byte[] buffer = new byte[4096];
                        int bytesRead = 0;
                        // Copies the file in 4096-byte chunks until Read returns 0, so the whole
                        // file is never held in memory.
                        while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            rs.Write(buffer, 0, bytesRead);
                        }
                    }
                }

                // The closing delimiter ends with two extra dashes, which tells the server that no
                // parts follow.
                byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                rs.Write(trailer, 0, trailer.Length);
            }

            WebResponse wresp = null;
            try
            {
                wresp = wr.GetResponse();
                Stream stream2 = wresp.GetResponseStream();
                StreamReader reader2 = new StreamReader(stream2);
                string result = reader2.ReadToEnd();

                // The comparison is exact and case-sensitive, so a body of ok, or OK followed by a
                // newline, counts as failure.
                if (result.Equals("OK"))
                {
                    return true;
                }


                return false;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Closing the response also closes its stream, so the connection is given back.
                if (wresp != null)
                {
                    wresp.Close();
                }
                wr = null;
            }
        }
    }
}
