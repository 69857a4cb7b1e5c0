/*
 * Supplies the status bar's bindable values. FilesInfo, Status and ErrorMessage are dependency
 * properties, while DestinationFolder is computed from the project settings on each read and
 * announced through PropertyChanged. Initialize_ subscribes to the shared file collection and to
 * the GUI error event so the file count and error text update on their own. showRenamingStatistic
 * replaces the file count with a summary of successes and failures.
 */
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace PELVAVAN.HelpClasses
{
    public class StatusBarInformer : DependencyObject, INotifyPropertyChanged
    {
        public StatusBarInformer()
        {
            Initialize_();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged_(string propertyName)
        {
            if (PropertyChanged != null)
	        {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
	        }
        }

        
        public static readonly DependencyProperty FilesInfoProperty =
            DependencyProperty.Register("FilesInfo", typeof(string), typeof(StatusBarInformer));

        /// <summary>
        /// This is a plain property, so bindings see a new value only after updateDestinationFolder
        /// raises PropertyChanged for it.
        /// </summary>
        public string DestinationFolder
        {
            get
            {
                var dest = GeneralObjects.SettingsManager.ProjectSettings.DestinationFolder;

                if (!dest.IsEnableDestinationCopyFolder)
                    return "the same as source folder";

                if (PELVAVAN.MainObjects.ProjectSettings.DestinationFolderType.SubFolder == dest.FolderType)
                    return "sub-folder of the source folder";

                return dest.FolderPath;
            }
        }

        public string FilesInfo
        {
            get { return (string)GetValue(FilesInfoProperty); }
            set { SetValue(FilesInfoProperty, value); }
        }

        public static readonly DependencyProperty StatusProperty = 
            DependencyProperty.Register("Status", 
                                        typeof(ApplicationStatusEnum), 
                                        typeof(StatusBarInformer),
                                        new PropertyMetadata(ApplicationStatusEnum.READY));

        public ApplicationStatusEnum Status
        {
            get { return (ApplicationStatusEnum)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        public static readonly DependencyProperty ErrorMessageProperty = 
            DependencyProperty.Register("ErrorMessage",
                                        typeof(string),
                                        typeof(StatusBarInformer),
                                        new PropertyMetadata(""));

        public string ErrorMessage 
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        private bool IsAddedNotifiers = false;

        private void FilesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var list = sender as ICollection<FilesManager.FileInfoData>;
            // Treats the sender as the file collection and rebuilds the text from its full count
            // on every change.
            FilesInfo = string.Format("Files count: {0}", list.Count);
        }

        private void ErrorInGUIOccur(string errorContent)
        {
            // An empty string clears the message; anything else gets an "Error : " prefix, so
            // "disk full" becomes "Error : disk full".
            if ("" == errorContent)
            {
                ErrorMessage = "";
                return;
            }
            ErrorMessage = string.Format("Error : {0}", errorContent);
        }

        private void Initialize_()
        {
            // Any failure while subscribing is swallowed and IsAddedNotifiers stays false, so
            // showRenamingStatistic calls Initialize_ again before it reads the files.
            try
            {
                GeneralObjects.FilesManager.Files.CollectionChanged += FilesCollectionChanged;
                InteropServices.ErrorInGUIOccurEvent += ErrorInGUIOccur;
                IsAddedNotifiers = true;
                Status = ApplicationStatusEnum.READY;
            }
            catch { }
        }


        public void updateDestinationFolder()
        {
            OnPropertyChanged_("DestinationFolder");
        }

        
        public void showRenamingStatistic()
        {
            if (!IsAddedNotifiers)
                Initialize_();

            // Counts the items with IsFileProcessedSuccess set and treats every other item as
            // failed. With 10 files and 8 successes the text reads "Successfully renamed files
            // count: 8, with error: 2", and an empty list gives "All 0 files were sucesfully
            // renamed".
            int success_count = GeneralObjects.FilesManager.Files.Aggregate(0, (sum, fileinfo) => fileinfo.IsFileProcessedSuccess ? ++sum : sum);
            int fault_count = GeneralObjects.FilesManager.Files.Count - success_count;
            string msg = "";

            if (fault_count == 0)
            {
                msg = string.Format("All {0} files were sucesfully renamed", success_count);
            }
            else
            {
                msg = string.Format("Successfully renamed files count: {0}, with error: {1}", success_count, fault_count);
            }

            FilesInfo = msg;
        }
    }
}
