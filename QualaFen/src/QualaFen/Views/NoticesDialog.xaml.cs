/*
 * Shows notices by binding the markup to the NoticesDialogViewModel passed in.
 */
using Ixvanix.App.ViewModels.Other;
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
	internal sealed partial class NoticesDialogView : UserControl
	{
		[SuppressMessage("Microsoft.Design", "CA1062", Justification = "<Pending>")]
		public NoticesDialogView(NoticesDialogViewModel viewModel)
		{
			// The view model is assigned before InitializeComponent, so the bindings created
			// during loading already resolve against it.
			base.DataContext = viewModel;
			this.InitializeComponent();
		}

	}
}
