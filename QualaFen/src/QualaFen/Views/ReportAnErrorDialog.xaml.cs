/*
 * Error report dialog view bound to the given report view model, which is set as DataContext
 * before the XAML loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace QualaFen.Views
{
	/// <summary>
	/// Interaction logic for ReportAnErrorDialog.xaml
	/// </summary>
	internal sealed partial class ReportErrorDialog : UserControl
	{
		public ReportErrorDialog(BugReportDialogViewModel reportErrorData)
		{
			DataContext = reportErrorData;
			InitializeComponent();
		}

	}
}
