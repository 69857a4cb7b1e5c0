/*
 * A window for composing a bug report, bound through DataContext to a BugReportModel that holds
 * the name, email, bug text and optional attached file. Send requires non-blank bug text, then
 * builds one name/value collection and posts it with the attachment through BugReportSender. If
 * posting fails, the same collection is turned into a query string for the web form and opened in
 * the browser. On close, the flag set by Cancel decides whether empty name or email fields can
 * prevent AcceptRecentUserNameAndEmail from being called.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using PELVAVAN.ModelClasses;

namespace PELVAVAN
{
    /// <summary>
    /// Interaction logic for BugReport.xaml
    /// </summary>
    public partial class BugReport : Window
    {
        /// <summary>
        /// Starts true and is cleared only by Cancel, which makes OnClosing accept the name and
        /// email without checking them.
        /// </summary>
        private bool IsrememberNewUserNameAndEmail;
        private BugReportModel Model { get; set; }
        static readonly string webServiceURL = "http://bug-report.contoso-software.example/bug_report_service";
        static readonly string webFormURL = @"http://bug-report.contoso-software.example/index.html";

        public BugReport()
        {
            InitializeComponent();
            Model = new BugReportModel();
            IsrememberNewUserNameAndEmail = true;
            this.DataContext = Model;
        }

        private void btnChooseFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Multiselect = false;

            // ShowDialog returns a nullable bool, so only an explicit true counts as a chosen
            // file; cancelling leaves the previous path unchanged.
            bool? isSucceed = dlg.ShowDialog(this);

            if(isSucceed == true)
            {
                Model.AttachedFilePath = dlg.FileName;
            }
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            Model.ClearAll();
        }

        private string buildURL(NameValueCollection values)
        {
            // Produces "form?key=value&..." with a trailing '&'. Only values are escaped, so keys
            // must already be URL-safe, and a null value makes EscapeDataString throw.
            StringBuilder sb = new StringBuilder(webFormURL + "?");
            foreach (string key in values.AllKeys)
            {
                sb.Append(string.Format("{0}={1}&", key, Uri.EscapeDataString(values[key])));
            }
            return sb.ToString();
        }
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            // Trim makes a whitespace-only report count as empty. This message is owned by the
            // main window, not by this dialog.
            if (Model.BugInfo.Trim().Length == 0)
            {
                HelpClasses.ExceptionsLog.MessageBox(GeneralObjects.MainWindowInstance, "To send bug report please fill up at least bug information field.Thank you very much.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            NameValueCollection valuesForPostRequest = new NameValueCollection();
            valuesForPostRequest.Add("application", Properties.Resources.ApplicationName);
            valuesForPostRequest.Add("version", HelpClasses.Utils.AppVersion);
            valuesForPostRequest.Add("username", Model.UserName);
            valuesForPostRequest.Add("usermail", Model.UserEmail);
            valuesForPostRequest.Add("buginfo", Model.BugInfo);

            // The collection is built before sending so that it can be reused unchanged for the
            // browser fallback below.
            if (HelpClasses.BugReportSender.Send(webServiceURL, valuesForPostRequest, Model.AttachedFilePath))
            {
                HelpClasses.ExceptionsLog.MessageBox(this, "Bug report sent successfully. Thank you for your contribution in our application.", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Close();
            }
            else
            {
                if(MessageBoxResult.Yes ==  HelpClasses.ExceptionsLog.MessageBox(this, "Bug report did not send.Please try again or you can send report via browser. Would you like open bug report link in browser ?", MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    Process.Start(buildURL(valuesForPostRequest));                   
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            IsrememberNewUserNameAndEmail = false;
            Close();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (IsrememberNewUserNameAndEmail)
            {
                // Accepting is skipped when either field is empty; after Cancel the flag is false,
                // so this check is bypassed.
                if (Model.UserName.Length == 0 || Model.UserEmail.Length == 0)
                {
                    return;
                }            
            }

            Model.AcceptRecentUserNameAndEmail();
        }
    }
}
