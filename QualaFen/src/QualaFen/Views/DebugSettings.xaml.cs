/*
 * Shows debug settings bound to the given view model, which is set as DataContext before
 * InitializeComponent so bindings resolve from the start.
 */
using System.Windows;
using System.Windows.Controls;

namespace QualaFen.Views
{
	/// <summary>
	/// Interaction logic for DebugSettingsView.xaml
	/// </summary>
	internal sealed partial class DebugSettingsView : UserControl
	{
	
		internal DebugSettingsView(DebugSettingsViewModel settings)
		{
			DataContext = settings;
			InitializeComponent();

		}
	}
}
