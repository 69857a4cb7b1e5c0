/*
 * Defines the application's routed UI commands as static instances so windows and XAML can bind to
 * them without creating their own. Each command is built once when the type initializes, with a
 * display text, a name and this class as its owner type. It is then exposed through a get-only
 * property.
 */
using System.Windows.Input;

using PELVAVAN;

namespace PELVAVAN
{
    /// <summary>
    /// This class is not the same as in 'The WPF Disciple's Guide'. This class deffer from the book version,
    /// in order to keep the Main Window clean. This class is a detachment of the commands
    /// </summary>
    class PELVAVANCommands
    {
        #region Command - AddFile
        /// <summary>
        /// The first argument is the text shown to the user and the second is the command's Name.
        /// Only this command has a spaced, readable text; the others repeat their name in both
        /// places.
        /// </summary>
        private static RoutedUICommand addFile_ = new RoutedUICommand("Add File", "AddFile", typeof(PELVAVANCommands));

        /// <summary>
        /// Handlers and command bindings match a routed command by its instance, so every caller
        /// must get this same object. A freshly created command with the same name would not reach
        /// them.
        /// </summary>
        public static RoutedUICommand AddFile
        {
            get { return addFile_; }
        }
        #endregion

        #region Command - RemoveSelectedFiles
        /// <summary>
        /// Text and name are the same string here, so any menu item that takes its header from the
        /// command shows "RemoveSelectedFiles" as written.
        /// </summary>
        private static RoutedUICommand removeSelectedFiles = new RoutedUICommand("RemoveSelectedFiles", "RemoveSelectedFiles", typeof(PELVAVANCommands));
        public static RoutedUICommand RemoveSelectedFiles
        {
            get { return removeSelectedFiles; }
        }
        #endregion

        #region Command - RemoveAllFiles
        private static RoutedUICommand removeAllFiles = new RoutedUICommand("RemoveAllFiles", "RemoveAllFiles", typeof(PELVAVANCommands));
        public static RoutedUICommand RemoveAllFiles
        {
            get { return removeAllFiles; }
        }
        #endregion

        #region Command - AddItem
        private static RoutedUICommand addItem = new RoutedUICommand("AddItem", "AddItem", typeof(PELVAVANCommands));
        public static RoutedUICommand AddItem
        {
            get { return addItem; }
        }
        #endregion

        #region Command - RemoveSelectedItems
        private static RoutedUICommand removeSelectedItems = new RoutedUICommand("RemoveSelectedItems", "RemoveSelectedItems", typeof(PELVAVANCommands));
        public static RoutedUICommand RemoveSelectedItems
        {
            get { return removeSelectedItems; }
        }
        #endregion

        #region Command - CloneSelectedItems
        /// <summary>
        /// Cloning, removing and moving items are separate commands from the file ones, so item
        /// lists and file lists can bind different handlers.
        /// </summary>
        private static RoutedUICommand cloneSelectedItems = new RoutedUICommand("CloneSelectedItems", "CloneSelectedItems", typeof(PELVAVANCommands));
        public static RoutedUICommand CloneSelectedItems
        {
            get { return cloneSelectedItems; }
        }
        #endregion

        #region Command - RemoveAllItems
        private static RoutedUICommand removeAllItems = new RoutedUICommand("RemoveAllItems", "RemoveAllItems", typeof(PELVAVANCommands));
        public static RoutedUICommand RemoveAllItems
        {
            get { return removeAllItems; }
        }
        #endregion

        #region Command - UpSelectedItem
        /// <summary>
        /// The names of the up, down, start, insert-variable, recent-file and variables-helper
        /// commands begin in lowercase, unlike their properties. Code that looks a command up by
        /// Name must use that exact text.
        /// </summary>
        private static RoutedUICommand upSelectedItem = new RoutedUICommand("upSelectedItem", "upSelectedItem", typeof(PELVAVANCommands));
        public static RoutedUICommand UpSelectedItem
        {
            get { return upSelectedItem; }
        }
        #endregion

        #region Command - DownSelectedItem
        private static RoutedUICommand downSelectedItem = new RoutedUICommand("downSelectedItem", "downSelectedItem", typeof(PELVAVANCommands));
        public static RoutedUICommand DownSelectedItem
        {
            get { return downSelectedItem; }
        }
        #endregion

        #region Command - StartExecute
        /// <summary>
        /// A single command starts execution. Whether it may run is decided by whatever CanExecute
        /// handler the binding window attaches, not by this class.
        /// </summary>
        private static RoutedUICommand startExecute = new RoutedUICommand("startExecute", "startExecute", typeof(PELVAVANCommands));
        public static RoutedUICommand StartExecute
        {
            get { return startExecute; }
        }
        #endregion

		#region Command - InsertFileVariable
		/// <summary>
		/// Like the rest, the instance is private and read-only through its property, so it cannot
		/// be swapped once bound.
		/// </summary>
		private static RoutedUICommand insertFileVariable = new RoutedUICommand("insertFileVariable", "insertFileVariable", typeof(PELVAVANCommands));
		public static RoutedUICommand InsertFileVariable {
			get { return insertFileVariable; }
		}
		#endregion

        #region Command - OpenRecentFile
        private static RoutedUICommand openRecentFile = new RoutedUICommand("openRecentFile", "openRecentFile", typeof(PELVAVANCommands));
        public static RoutedUICommand OpenRecentFile
        {
            get { return openRecentFile; }
        }
        #endregion

        /// <summary>
        /// This command is declared outside any region but is created and exposed the same way as
        /// the others.
        /// </summary>
        private static RoutedUICommand openVariablesHelper = new RoutedUICommand("openVariablesHelper", "openVariablesHelper", typeof(PELVAVANCommands));
        public static RoutedUICommand OpenVariablesHelper
        {

            get {return openVariablesHelper;}
        }
    }
}
