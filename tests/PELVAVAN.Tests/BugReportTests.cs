/*
 * Tests BugReportSender against a BugReportService started on a free loopback port, which keeps
 * reports under a temporary folder. The first send carries a binary attachment, and the test
 * checks the fields and the attachment bytes the service writes to disk. While the service runs, a
 * report with an empty bug description makes Send return false. Once the service is stopped, Send
 * returns false again.
 */
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PELVAVAN.HelpClasses;
using Xunit;

namespace PELVAVAN.Tests
{
    /// <summary>
    /// BugReportSender against the bug-report service stand-in on a loopback port.
    /// </summary>
    public class BugReportTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port, which is read back from
        /// LocalEndpoint; the listener is stopped so the service can bind that port.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Builds the form fields the sender posts; only buginfo changes between calls, so each
        /// outcome below depends on that field or on the service state.
        /// </summary>
        static NameValueCollection Report(string bugInfo)
        {
            return new NameValueCollection
            {
                { "application", "Bulk File Renamer" }, { "version", Utils.AppVersion },
                { "username", "Ann" }, { "usermail", "ann@example.com" }, { "buginfo", bugInfo },
            };
        }

        [Fact]
        public void SendsAReportTheServiceKeeps()
        {
            using (var folder = new TempFolder())
            {
                string url = string.Format("http://127.0.0.1:{0}/bug_report_service/", FreePort());
                var service = new BugReportService.BugReportService(url, Path.Combine(folder.Path, "reports"));
                service.Start();
                try
                {
                    string attachment = folder.File("log.zip");
                    // The attachment holds arbitrary bytes, and it is compared byte for byte
                    // below, so any change to its content during upload fails the test.
                    File.WriteAllBytes(attachment, new byte[] { 0, 1, 2, 13, 10, 45, 45, 255 });

                    Assert.True(BugReportSender.Send(url, Report("Crash on run"), attachment));
                    // Single also checks that the first send produced exactly one report folder.
                    string kept = Directory.GetDirectories(Path.Combine(folder.Path, "reports")).Single();
                    Assert.Contains("buginfo=Crash on run", File.ReadAllLines(Path.Combine(kept, "fields.txt")));
                    Assert.Contains("usermail=ann@example.com", File.ReadAllLines(Path.Combine(kept, "fields.txt")));
                    Assert.Equal(File.ReadAllBytes(attachment), File.ReadAllBytes(Path.Combine(kept, "log.zip")));

                    // Only the empty buginfo differs from the successful send above, and Send
                    // reports false.
                    Assert.False(BugReportSender.Send(url, Report(""), attachment));
                }
                finally
                {
                    // Stopping in finally releases the port even when an assertion above fails.
                    service.Stop();
                }

                // Nothing listens on the URL after Stop, so Send returns false; the attachment is
                // null here.
                Assert.False(BugReportSender.Send(url, Report("Crash on run"), null));
            }
        }
    }
}
