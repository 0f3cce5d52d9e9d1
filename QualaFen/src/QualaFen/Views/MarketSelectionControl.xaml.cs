/*
 * Lists chart presets for a MarketSelectorViewModel, and a left double-click on an item picks that
 * preset and submits the selection in one step.
 */
using Ixvanix.Models.Models;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace QualaFen.Views
{
	internal sealed partial class MarketSelectionView : UserControl
	{

		public MarketSelectionView(MarketSelectorViewModel viewModel)
		{
			base.DataContext = viewModel;
			this.InitializeComponent();
		}

		/// <summary>
		/// The sender must be a ListViewItem, or the cast below throws.
		/// </summary>
		private void OnItemDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Double-clicks with other buttons are ignored and left unhandled.
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			MarketSelectorViewModel viewModel = this.DataContext as MarketSelectorViewModel;
			if (viewModel == null)
			{
				return;
			}
			// An item whose data is not a ChartsPreset sets the selection to null.
			viewModel.SelectedPreset = ((ListViewItem)sender).DataContext as ChartsPreset;
			// The submit runs only when the command allows it, and the event is marked handled
			// either way so it stops bubbling.
			if (viewModel.SubmitSelectionCommand.CanExecute(null))
			{
				viewModel.SubmitSelectionCommand.Execute(null);
			}
			e.Handled = true;
		}
	}
}
