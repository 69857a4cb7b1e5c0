using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;

namespace PELVAVAN.Items.Misc
{
	/// <summary>
	/// Interaction logic for Misc.xaml
	/// </summary>
	public partial class Misc : BaseRenameUserControl
	{
		/// <summary>
		/// Builds the case-change panel declared in Misc.xaml.
		/// </summary>
		public Misc()
		{
			InitializeComponent();
		}
	}
}
