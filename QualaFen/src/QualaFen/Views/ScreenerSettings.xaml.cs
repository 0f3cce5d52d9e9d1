/*
 * Screener settings view bound to the given view model, which becomes DataContext before the XAML
 * is loaded.
 */
using System.Windows;
using System.Windows.Controls;

namespace QualaFen.Views
{
	/// <summary>
	/// Interaction logic for ScreenerSettings.xaml
	/// </summary>
	internal sealed partial class ScreenerSettingsView : UserControl
	{
		internal ScreenerSettingsView(ScreenerSettingsViewModel settings)
		{
			DataContext = settings;
			InitializeComponent();
		}
	}
}
