/*
 * Shows update details, binding its markup to the UpdateDetailsDialogViewModel passed in.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Ixvanix.App.ViewModels.Other;

namespace QualaFen.Views
{
	public sealed partial class UpdateDetailsDialog : UserControl
	{
		[SuppressMessage("Microsoft.Design", "CA1062", Justification = "<Pending>")]
		public UpdateDetailsDialog(UpdateDetailsDialogViewModel viewModel)
		{
			// The data context is set ahead of InitializeComponent, so the markup's bindings see
			// the view model when they are created.
			base.DataContext = viewModel;
			this.InitializeComponent();
		}

	}
}
