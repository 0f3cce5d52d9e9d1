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
	public sealed class QuickChartStyleEditDialog : UserControl, IComponentConnector
	{
		internal SubDialogOverlay SubDialog;

		private bool contentLoaded;

		[SuppressMessage("Microsoft.Design", "CA1062", Justification = "<Pending>")]
		public QuickChartStyleEditDialog(QuickChartStyleEditDialogViewModel viewModel)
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
			Uri resourceLocator = new Uri("/QualaFen;component/views/settings/dialogs/quickchartstyleeditdialog.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void IComponentConnector.Connect(int connectionId, object target)
		{
			if (connectionId != 1)
			{
				this.contentLoaded = true;
				return;
			}
			this.SubDialog = (SubDialogOverlay)target;
		}
	}
}
