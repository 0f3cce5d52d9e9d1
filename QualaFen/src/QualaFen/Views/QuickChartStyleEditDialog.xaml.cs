/*
 * Dialog view for editing a quick chart style, with its markup bound to the
 * QuickChartStyleEditDialogViewModel passed in.
 */
using EvtaRia.Controls;
using Ixvanix.App.ViewModels.QuickCharts;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace QualaFen.Views
{
	public sealed partial class QuickChartStyleEditDialog : UserControl
	{
		[SuppressMessage("Microsoft.Design", "CA1062", Justification = "<Pending>")]
		public QuickChartStyleEditDialog(QuickChartStyleEditDialogViewModel viewModel)
		{
			// Setting this before InitializeComponent lets the bindings resolve against the view
			// model as the markup loads.
			base.DataContext = viewModel;
			this.InitializeComponent();
		}

	}
}
