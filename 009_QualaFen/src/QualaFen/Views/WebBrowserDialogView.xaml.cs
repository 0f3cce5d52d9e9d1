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
	internal sealed class WebBrowserView : UserControl, IComponentConnector
	{
		public readonly DialogContext viewModel;

		internal Grid RootGrid;

		internal Grid ContentGrid;

		internal BrowserContainer WebBrowser;

		internal Border FrameBorder;

		private bool contentLoaded;

		[SuppressMessage("Microsoft.Design", "CA1062", Justification = "<Pending>")]
		public WebBrowserView(DialogContext viewModel)
		{
			this.viewModel = viewModel;
			base.DataContext = viewModel;
			this.InitializeComponent();
		}

		private void OnBackgroundMouseDown(object sender, MouseButtonEventArgs e)
		{
			viewModel.CloseDialog(true);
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
			Uri resourceLocator = new Uri("/QualaFen;component/views/other/webbrowserview.xaml", UriKind.Relative);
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
					this.RootGrid = (Grid)target;
					this.RootGrid.MouseDown += new MouseButtonEventHandler(OnBackgroundMouseDown);
					break;
				case 2:
					this.ContentGrid = (Grid)target;
					break;
				case 3:
					this.WebBrowser = (BrowserContainer)target;
					break;
				case 4:
					this.FrameBorder = (Border)target;
					break;
				default:
					this.contentLoaded = true;
					break;
			}
		}
	}
}
