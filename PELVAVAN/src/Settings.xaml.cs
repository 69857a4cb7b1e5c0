/*
 * A window that edits Properties.Settings.Default directly through data binding. Save persists the
 * values and closes. Cancel, or any other way of closing, reloads the stored values so unsaved
 * edits are discarded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FreeImageAPI;
using PELVAVAN.Properties;
using PELVAVAN.HelpClasses;

namespace PELVAVAN
{
    public partial class Settings : System.Windows.Window
    {
        public Settings()
        {
            InitializeComponent();

            this.DataContext = PELVAVAN.Properties.Settings.Default;
        }

        /// <summary>
        /// Set only by Save_Click, so OnClosing can tell a save from every other way of closing.
        /// </summary>
        private Boolean IsClosingByOKeButton { get; set; }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            IsClosingByOKeButton = true;

            // The flag must be set before Close, because Close raises OnClosing synchronously and
            // would otherwise reload over the values just saved.
            PELVAVAN.Properties.Settings.Default.Save();
            this.Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Reload discards the bound edits; OnClosing then reloads once more because the flag
            // is still false.
            Properties.Settings.Default.Reload();
            this.Close();
        }

        /// <summary>
        /// Runs for every close, including the one triggered by Save_Click.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsClosingByOKeButton)
            {
                //the window is closing not by clicking the OK-button
                //reloading the settings to cancel all the changes
                Properties.Settings.Default.Reload();
            }
        }

        private void checkBox1_Checked(object sender, RoutedEventArgs e)
        {

        }

    }
}
