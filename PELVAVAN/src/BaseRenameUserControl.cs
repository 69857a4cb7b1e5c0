using System.Windows.Controls;

namespace PELVAVAN
{
	/// <summary>
	/// Base of the rule editors. ItemsManager shows the editor named after the rule (AddTextItem -
	/// AddText) with the rule as its DataContext.
	/// </summary>
	public class BaseRenameUserControl : UserControl
	{
	}
}
