namespace PELVAVAN.Items.Counter
{
	/// <summary>
	/// Interaction logic for Counter.xaml
	/// </summary>
	public partial class Counter : BaseRenameUserControl
	{
		/// <summary>
		/// Builds the counter panel declared in Counter.xaml.
		/// </summary>
		public Counter()
		{
			InitializeComponent();
		}
	}
}
