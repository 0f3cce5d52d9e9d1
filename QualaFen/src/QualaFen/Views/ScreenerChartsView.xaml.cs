/*
 * Charts view bound to the given dialog view model, which is assigned before InitializeComponent
 * so bindings see it when the XAML is built.
 */
using System.Windows;
using System.Windows.Controls;
using Ixvanix.Models.Models;
using Ixvanix.Requests;
using GalaSoft.MvvmLight.Messaging;

namespace QualaFen.Views
{
	/// <summary>
	/// Interaction logic for ScreenerChartsView.xaml
	/// </summary>
	internal sealed partial class ScreenerChartsView : UserControl
	{

		public ScreenerChartsView(QuickChartsDialogViewModel screenerChartsViewModel)
		{
			this.DataContext = screenerChartsViewModel;
			InitializeComponent();
		}
	}
}
