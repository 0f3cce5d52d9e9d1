/*
 * Displays exchange selection from the supplied view model, which is set as DataContext before
 * InitializeComponent so the XAML bindings find it when they are created.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using EvtaRia.Controls;
using Ixvanix.Common.Misc;

namespace QualaFen.Views
{
	/// <summary>
	/// Interaction logic for ExchangeSelectionControl.xaml
	/// </summary>
	internal sealed partial class ExchangeSelectionControl : UserControl
	{
		public ExchangeSelectionControl(ExchangeSelectionViewModel viewModel)
		{
			DataContext = viewModel;
			InitializeComponent();
		}
	}
}
