using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace PELVAVAN.Singletons
{
    /// <summary>
    /// Paths of the recently opened or saved projects, newest first and each once, at most
    /// Settings.RecentFilesMaxCount of them; File > Recent files lists them.
    /// </summary>
    public sealed class RecentFilesManager
    {
        private static readonly RecentFilesManager _instance = new RecentFilesManager();

        /// <summary>
        /// Separates the paths in the settings string; Windows paths can't hold it.
        /// </summary>
        private const char separator_ = '|';

        private RecentFilesManager()
        {
            RecentFiles = new ObservableCollection<string>();
        }

        public static RecentFilesManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public ObservableCollection<string> RecentFiles
        {
            get;
            private set;
        }

        /// <summary>
        /// Fills the list from the string saved in the settings.
        /// </summary>
        internal void initRecentFilesMenu(string recentFiles)
        {
            RecentFiles.Clear();

            foreach (string path in recentFiles.Split(new[] { separator_ }, StringSplitOptions.RemoveEmptyEntries).Distinct().Take(maxCount_))
            {
                RecentFiles.Add(path);
            }
        }

        /// <summary>
        /// The string to keep in the settings.
        /// </summary>
        internal string saveMenuToSettings()
        {
            return string.Join(separator_.ToString(), RecentFiles);
        }

        /// <summary>
        /// Puts the path first; a path already listed moves up, and the oldest beyond the limit go.
        /// </summary>
        internal void addNewRecentFile(string path)
        {
            RecentFiles.Remove(path);
            RecentFiles.Insert(0, path);

            while (RecentFiles.Count > Math.Max(0, maxCount_))
            {
                RecentFiles.RemoveAt(RecentFiles.Count - 1);
            }
        }

        private int maxCount_
        {
            get { return Properties.Settings.Default.RecentFilesMaxCount; }
        }
    }
}
