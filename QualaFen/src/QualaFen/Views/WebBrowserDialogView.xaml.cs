/*
 * Shows a web page dialog bound to a WebPageDialog and closes it through that object when its
 * background is pressed.
 */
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
	internal sealed partial class WebBrowserView : UserControl
	{
		/// <summary>
		/// The view model is kept in a field as well as in DataContext, so the mouse handler still
		/// reaches the dialog if DataContext is replaced.
		/// </summary>
		public readonly WebPageDialog viewModel;

		[SuppressMessage("Microsoft.Design", "CA1062", Justification = "<Pending>")]
		public WebBrowserView(WebPageDialog viewModel)
		{
			this.viewModel = viewModel;
			base.DataContext = viewModel;
			this.InitializeComponent();
		}

		/// <summary>
		/// Any mouse button pressed on the background closes the dialog, passing true to
		/// CloseDialog.
		/// </summary>
		private void OnBackgroundMouseDown(object sender, MouseButtonEventArgs e)
		{
			viewModel.CloseDialog(true);
		}

	}
}
