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
	internal sealed class EmailSettingsView : UserControl, IComponentConnector
	{
		internal PasswordBox PrimaryPasswordBox;

		internal PasswordBox SecondaryPasswordBox;

		internal SubDialogOverlay SubDialog;

		private bool contentLoaded;

		internal EmailSettingsView(EmailSettingsViewModel viewModel)
		{
			base.DataContext = viewModel;
			this.InitializeComponent();
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		public void InitializeComponent()
		{
			if (this.contentLoaded)
			{
				return;
			}
			this.contentLoaded = true;
			Uri resourceLocator = new Uri("/QualaFen;component/views/settings/emailsettings.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			switch (connectionId)
			{
				case 1:
					this.PrimaryPasswordBox = (PasswordBox)target;
					break;
				case 2:
					this.SecondaryPasswordBox = (PasswordBox)target;
					break;
				case 3:
					this.SubDialog = (SubDialogOverlay)target;
					break;
				default:
					this.contentLoaded = true;
					break;
			}
		}
	}
}
