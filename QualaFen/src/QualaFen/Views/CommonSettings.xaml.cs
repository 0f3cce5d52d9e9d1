/*
 * Hosts the common settings page, bound to the view model passed to its constructor.
 */
namespace QualaFen.Views
{
	internal sealed partial class CommonSettingsView : global::System.Windows.Controls.UserControl
	{
		internal CommonSettingsView(CommonSettingsViewModel viewModel)
		{
			this.DataContext = viewModel;
			this.InitializeComponent();
		}

	}
}
