/*
 * Shows a web page inside a tab, binding its markup to the WebPageDialogViewModel passed in.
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

namespace QualaFen.Views
{
	internal sealed partial class WebBrowserTabView : UserControl
	{
		[SuppressMessage("Microsoft.Design", "CA1062", Justification = "<Pending>")]
		public WebBrowserTabView(WebPageDialogViewModel viewModel)
		{
			// The view model is assigned first, so the markup's bindings find it while
			// InitializeComponent loads them.
			base.DataContext = viewModel;
			this.InitializeComponent();
		}

	}
}
