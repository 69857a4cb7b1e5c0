/*
 * Code-behind for the replace-text editor: when the regex checkbox's bound value changes, it
 * writes the find text back to its source again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.CodeDom.Compiler;

namespace PELVAVAN.Items.ReplaceText
{
	/// <summary>
	/// Interaction logic for ReplaceText.xaml
	/// </summary>
	public partial class ReplaceText : BaseRenameUserControl
	{
		public ReplaceText()
		{
			InitializeComponent();
		}


		private void Click_FindOptions( object sender, RoutedEventArgs e )
		{
		}

		private void UseRegExpCheckBox_SourceUpdated( object sender, DataTransferEventArgs e )
		{
			// The find text is written back even though the text itself did not change.
			FindString_TextBox.GetBindingExpression( TextBox.TextProperty ).UpdateSource();
		}
	}
}
