/*
 * Hosts the popup notification settings page, bound to the view model passed to its constructor.
 */
namespace QualaFen.Views
{
	internal sealed partial class PopupNotificationSettingsView : global::System.Windows.Controls.UserControl
	{
		internal PopupNotificationSettingsView(PopupNotificationSettingsViewModel viewModel)
		{
			this.DataContext = viewModel;
			this.InitializeComponent();
		}

	}
}
