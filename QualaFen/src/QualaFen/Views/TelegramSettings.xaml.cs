/*
 * Hosts the Telegram settings page, bound to the view model passed to its constructor.
 */
namespace QualaFen.Views
{
	internal sealed partial class TelegramSettingsView : global::System.Windows.Controls.UserControl
	{
		internal TelegramSettingsView(TelegramSettingsViewModel viewModel)
		{
			this.DataContext = viewModel;
			this.InitializeComponent();
		}

	}
}
