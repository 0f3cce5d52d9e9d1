/*
 * Shows the email settings by binding the markup to the EmailSettingsViewModel passed in.
 */
using EvtaRia.Controls;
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
	internal sealed partial class EmailSettingsView : UserControl
	{
		internal EmailSettingsView(EmailSettingsViewModel viewModel)
		{
			// The data context is set before InitializeComponent, so the markup's bindings find
			// the view model as they load.
			base.DataContext = viewModel;
			this.InitializeComponent();
		}

	}
}
