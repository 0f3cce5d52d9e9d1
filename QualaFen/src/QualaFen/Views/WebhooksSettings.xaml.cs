/*
 * Hosts the webhook settings page, bound to the view model passed to its constructor.
 */
namespace QualaFen.Views
{
	internal sealed partial class WebhooksSettingsView : global::System.Windows.Controls.UserControl
	{
		internal WebhooksSettingsView(WebhookSettingsViewModel viewModel)
		{
			this.DataContext = viewModel;
			this.InitializeComponent();
		}

	}
}
