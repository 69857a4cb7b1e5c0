// Stand-in for CrashReportClient.exe, the maker's crash reporter that PELVAVAN starts after an
// unhandled exception with `pelvavan_<version> "<message>"`. Nothing is sent anywhere: the report is
// appended, one line each, to CrashReportClient.log beside this program.
using System;
using System.IO;

namespace CrashReportClient
{
    static class Program
    {
        static int Main(string[] args)
        {
            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CrashReportClient.log");
            File.AppendAllText(logPath, string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}{2}", DateTime.Now, string.Join("\t", args), Environment.NewLine));
            return 0;
        }
    }
}
