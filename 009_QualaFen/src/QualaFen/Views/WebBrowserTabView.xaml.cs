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
	internal sealed class WebBrowserTabView : UserControl, IComponentConnector
	{
		internal BrowserContainer WebBrowser;

		internal Border ContentBorder;

		private bool contentLoaded;

		[SuppressMessage("Microsoft.Design", "CA1062", Justification = "<Pending>")]
		public WebBrowserTabView(WebBrowserViewModel viewModel)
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
			Uri resourceLocator = new Uri("/QualaFen;component/views/other/webbrowsertabview.xaml", UriKind.Relative);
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
					this.WebBrowser = (BrowserContainer)target;
					break;
				case 2:
					this.ContentBorder = (Border)target;
					break;
				default:
					this.contentLoaded = true;
					break;
			}
		}
	}
}
