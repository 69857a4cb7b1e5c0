/*
 * Holds the fields of the bug report form and raises PropertyChanged on every set, so bound
 * controls follow them. The constructor prefills the name and email from the application settings,
 * and AcceptRecentUserNameAndEmail stores the current values back there for the next form.
 */
using System.ComponentModel;
using PELVAVAN.HelpClasses;

namespace PELVAVAN.ModelClasses
{
    class BugReportModel : INotifyPropertyChanged
    {
        public BugReportModel()
        {
            // Загрузка сохранённых имени пользователя и почты
            if (PELVAVAN.Properties.Settings.Default.BugReport_UserName.Length > 0)
                UserName = PELVAVAN.Properties.Settings.Default.BugReport_UserName;

            if (PELVAVAN.Properties.Settings.Default.BugReport_UserEmail.Length > 0)
                UserEmail = PELVAVAN.Properties.Settings.Default.BugReport_UserEmail;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged_(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        string UserName_ = "";
        public string UserName
        {
            get
            {
                return UserName_;
            }
            set
            {
                UserName_ = value;
                // Each setter raises the event even when the new value equals the old one.
                OnPropertyChanged_("UserName");
            }
        }

        string UserEmail_ = "";
        public string UserEmail
        {
            get
            {
                return UserEmail_;
            }
            set
            {
                UserEmail_ = value;
                OnPropertyChanged_("UserEmail");
            }
        }

        string BugInfo_ = "";
        public string BugInfo
        {
            get
            {
                return BugInfo_;
            }
            set
            {
                BugInfo_ = value;
                OnPropertyChanged_("BugInfo");
            }
        }

        string AttachedFilePath_ = "";
        public string AttachedFilePath
        {
            get
            {
                return AttachedFilePath_;
            }
            set
            {
                AttachedFilePath_ = value;
                OnPropertyChanged_("AttachedFilePath");
            }
        }

        internal void ClearAll()
        {
            // The assignment chain runs right to left, so notifications fire for UserName,
            // UserEmail, BugInfo and AttachedFilePath in that order. The saved settings stay as
            // they were.
            AttachedFilePath = BugInfo = UserEmail = UserName = "";
        }

        internal void AcceptRecentUserNameAndEmail()
        {
            // This only changes the in-memory Settings.Default values, which reach disk only when
            // that settings object is saved.
            PELVAVAN.Properties.Settings.Default.BugReport_UserName = UserName;
            PELVAVAN.Properties.Settings.Default.BugReport_UserEmail = UserEmail;
        }
    }
}
