/*
 * Connection dialog view that takes its view model as DataContext, assigned before
 * InitializeComponent so bindings resolve immediately.
 */
using System.Windows.Controls;
using Ixvanix.App.ViewModels.Mcp;

namespace QualaFen.Views
{
	/// <summary>
	/// Interaction logic for McpConnectDlg.xaml
	/// </summary>
	internal sealed partial class McpConnectDialog : UserControl
	{
		internal McpConnectDialog(McpConnectDialogViewModel viewModel)
		{
			DataContext = viewModel;
			InitializeComponent();
		}
	}
}
