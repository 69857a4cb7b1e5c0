using System;
using System.Windows;
using System.Diagnostics;
using System.Linq;

using PELVAVAN.HelpClasses;

namespace PELVAVAN
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Error Handler. Only if not another thread has been throw.
        /// </summary>
        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {			
            HandleUnnandledException_(e.Exception);
        }

        /// <summary>
        /// Core function for handling un-handled exception. 
        /// Logs the exception and starts the crash report sender.
        /// </summary>
        /// <param name="ex">The Exception that was throw</param>
        private void HandleUnnandledException_(Exception ex)
        {
            // The flag makes only the first unhandled exception log and start a crash report;
            // later ones are ignored.
            if (GlobalFlags.isUnhandledErrorOccur == false)
            {
                GlobalFlags.isUnhandledErrorOccur = true;

                ExceptionsLog.UnhandledException(ex);

                StartDumpSender(ex);
            }
        }
        
        /// <summary>
        /// Error handler for fatal errors that will bring the application to closing state
        /// </summary>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject may not be an Exception, in which case null is passed on.
            HandleUnnandledException_(e.ExceptionObject as Exception);
        }
        /// <summary>
        /// Stores the startup arguments and sets up the overall errors handler.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Arguments are stored only when present, so readers of "StartupArguments" must handle
            // its absence.
            if ((e.Args != null) && (e.Args.Count() > 0))
            {
                this.Properties["StartupArguments"] = e.Args;
            }
            
            // Covers exceptions on non-dispatcher threads, which the XAML
            // DispatcherUnhandledException handler does not see.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            GlobalFlags.isSessionEnding = false;
            GlobalFlags.isClosingApplication = false;
        }

        protected override void OnSessionEnding(SessionEndingCancelEventArgs e)
        {
            base.OnSessionEnding(e);
            OnSessionEnding();
        }

        private void OnSessionEnding()
        {
            GlobalFlags.isSessionEnding = true;
            Stopwatch watch = new Stopwatch();
            // If on 'renaming process state' wait 10 seconds and abort the process
            if (GlobalFlags.runningRenamingProcessEvent.WaitOne(0))
            {
                watch.Start();
                do
                {
                    // A false return means the event was reset within the second, i.e. the rename
                    // has ended.
                    if (!GlobalFlags.runningRenamingProcessEvent.WaitOne(1000))
                    {
                        // renaming process aborted itself
                        break;
                    }
                } while (watch.Elapsed.Seconds <= 10);
                watch.Stop();
            }
        }

        private void StartDumpSender(Exception e)
        {
            if(PELVAVAN.Properties.Settings.Default.IsSendCrashReport)
            {
                // Double quotes become single and trailing backslashes are removed so the message
                // stays one quoted command-line argument.
                string message = (e.Message ?? "").Replace("\"", "'").TrimEnd('\\');
                Process.Start("CrashReportClient.exe", String.Format("pelvavan_{0} \"{1}\"", Utils.AppVersion, message));
            }
        }
    }
}
