/*
 * A modal settings dialog. Save sets DialogResult to true and Cancel sets it to false, so the
 * caller reads the outcome from ShowDialog. Save stays enabled only while Utils.IsValidAndEnabled
 * passes for the window, and it is rechecked on each validation error event. The destination
 * checkbox enables or disables every child of the custom-folder grid, both when clicked and once
 * on load, so the grid matches the stored checkbox state.
 */
using System.Windows;
using System;
using PELVAVAN.Properties;
using System.Windows.Controls;

namespace PELVAVAN
{
    /// <summary>
    /// Interaction logic for advancedsettings.xaml
    /// </summary>
    public partial class AdvancedSettings : Window
    {


        public AdvancedSettings()
        {
            InitializeComponent();
        }

        public bool IsUserInputValid
        {
            get
            {
                return HelpClasses.Utils.IsValidAndEnabled(this);
            }
        }

        private void OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Because this runs only on validation error events, the button follows the validity
            // of the whole window, not just the field that raised the event.
            btnSave.IsEnabled = IsUserInputValid;
        }

		private void destinationFolderButton_Click(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog dialogBrowserFolder = new System.Windows.Forms.FolderBrowserDialog();

			// An empty string is not null, so it goes into SelectedPath unchanged.
			if (customPathTextBox.Text == null)
			{
				// ToString on the enum gives the member name "MyComputer", not a resolved folder
				// path.
				dialogBrowserFolder.SelectedPath = Environment.SpecialFolder.MyComputer.ToString();
			}
			else
			{
				dialogBrowserFolder.SelectedPath = customPathTextBox.Text;
			}


			if (System.Windows.Forms.DialogResult.OK == dialogBrowserFolder.ShowDialog())
			{
				// The path is written back only on OK, so cancelling keeps the earlier text.
				customPathTextBox.Text = dialogBrowserFolder.SelectedPath;
			}
		}

		private void Save_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

        private void Click_DestinationCopyFolder(object sender, RoutedEventArgs e)
        {
            CheckBox cBox = sender as CheckBox;
            // Value throws if IsChecked is null, which a three-state checkbox allows.
            showCustomPositionGroupBox_(cBox.IsChecked.Value);      
        }

        private void showCustomPositionGroupBox_(bool IsChecked)
        {  
           // Children are toggled one by one rather than through the group box, so only this
           // grid's direct children are affected.
           foreach(UIElement elem in DestinationFolderGroupBoxGrid.Children)
           {
               elem.IsEnabled = IsChecked;
           }

        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Applies the saved checkbox state before the user interacts, so the grid does not
            // stay enabled while the box is unchecked.
            showCustomPositionGroupBox_(chkBoxDestinationFolder.IsChecked.Value);
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
		{
            DialogResult = false;
			Close();
		}

        public string SubDirText
        {
            get
            {
                // A fixed description of where output goes when no custom folder is used; the name
                // format shown follows the pattern yyyy_MM_dd_HH_mm_ss.
                return "Output files will be saved in the sub directory of the source directory. The format of output directory name is 'PELVAVAN_output_yyyy_MM_dd_HH_mm_ss', where 'yyyy_MM_dd_HH_mm_ss' is time stamp";
            }

        }
    }
}
