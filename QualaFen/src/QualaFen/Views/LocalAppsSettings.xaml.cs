/*
 * Hosts the local apps settings page, bound to the view model passed to its constructor.
 */
namespace QualaFen.Views
{
	internal sealed partial class LocalAppsSettingsView : global::System.Windows.Controls.UserControl
	{
		internal LocalAppsSettingsView(LocalAppsSettingsViewModel viewModel)
		{
			this.DataContext = viewModel;
			this.InitializeComponent();
		}

	}
}
