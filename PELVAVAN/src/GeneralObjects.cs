using System;
using System.Threading;
using System.Windows.Threading;

using PELVAVAN;
using PELVAVAN.Singletons;

namespace PELVAVAN
{
	class GeneralObjects
	{
        /// <summary>
        /// Hold the main thread Dispatcher
        /// </summary>
        static internal Dispatcher WindowDispatcher
        {
            get;
            set;
        }

        /// <summary>
        /// Singleton class to manage the list of files that the user is working on
        /// </summary>
        static internal FilesManager FilesManager
        {
            get { return FilesManager.Instance; }
        }

        /// <summary>
        /// Singleton class to manage the list of rename transforms that the user is working on
        /// </summary>
        static internal ItemsManager ItemsManager
        {
            get { return PELVAVAN.ItemsManager.Instance; }
        }

        /// <summary>
        /// Singleton class that wrapper Settings Default serialization.
        /// </summary>
        static internal SettingsManager SettingsManager
        {
            get { return SettingsManager.Instance; }
        }

        /// <summary>
        /// Singleton class that manage the renaming proccess
        /// </summary>
        static internal ProcessManager ProcessManager
        {
            get { return PELVAVAN.Singletons.ProcessManager.Instance; }
        }

        /// <summary>
        /// Return the App instance
        /// </summary>
        public static App AppInstance
        {
            get { return (App)System.Windows.Application.Current; }
        }

        /// <summary>
        /// Return the The MainWindow of PELVAVAN
        /// </summary>
        public static MainWindow MainWindowInstance
        {
            get { return (MainWindow)AppInstance.MainWindow; }
        }

        /// <summary>
        /// Singleton that hold the thread id of the main thread. It been set in 
        /// The MainWindow and in Light process thread start function.
        /// </summary>
        static internal Int32 mainThreadId
        {
            get;
            set;
        }

        /// <summary>
        /// return true if the current thread is the main thread id
        /// </summary>
        public static bool IsMainThread
        {
            get
            {
                // Compares managed thread ids, which are stable for the life of a thread.
                return (Thread.CurrentThread.ManagedThreadId == mainThreadId);
            }
        }
	}
}
