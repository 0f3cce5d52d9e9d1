/*
 * About dialog view whose DataContext is the given view model, assigned before InitializeComponent
 * so bindings resolve at once.
 */
using System.Windows;
using System.Windows.Controls;
using Ixvanix.Common.Misc;

namespace QualaFen.Views
{
	/// <summary>
	/// Interaction logic for AboutDialog.xaml
	/// </summary>
	internal sealed partial class AboutDialog : UserControl
	{
		internal AboutDialog(AboutViewModel aboutViewModel)
		{
			DataContext = aboutViewModel;
			InitializeComponent();
		}
	}
}
