using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;

namespace PELVAVAN.Items.RemoveText
{
	/// <summary>
	/// Interaction logic for RemoveText.xaml
	/// </summary>
	public partial class RemoveText : BaseRenameUserControl
	{
		/// <summary>
		/// Builds the remove-text panel declared in RemoveText.xaml.
		/// </summary>
		public RemoveText()
		{
			InitializeComponent();
		}
	}
}
