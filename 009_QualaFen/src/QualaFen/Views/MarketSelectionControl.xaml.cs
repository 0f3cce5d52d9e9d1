using Ixvanix.Models.Models;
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
	internal sealed class MarketSelectionView : UserControl, IComponentConnector, IStyleConnector
	{
		internal TextBox FilterTextBox;

		private bool contentLoaded;

		public MarketSelectionView(MarketSelectionViewModel viewModel)
		{
			base.DataContext = viewModel;
			this.InitializeComponent();
		}

		private void OnItemDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			MarketSelectionViewModel viewModel = this.DataContext as MarketSelectionViewModel;
			if (viewModel == null)
			{
				return;
			}
			viewModel.SelectedPreset = ((ListViewItem)sender).DataContext as ChartsPreset;
			if (viewModel.SubmitSelectionCommand.CanExecute(null))
			{
				viewModel.SubmitSelectionCommand.Execute(null);
			}
			e.Handled = true;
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
			Uri resourceLocator = new Uri("/QualaFen;component/views/markets/marketselectioncontrol.xaml", UriKind.Relative);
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
			this.FilterTextBox = (TextBox)target;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		void IStyleConnector.Connect(int connectionId, object target)
		{
			if (connectionId == 2)
			{
				EventSetter eventSetter = new EventSetter();
				eventSetter.Event = Control.MouseDoubleClickEvent;
				eventSetter.Handler = new MouseButtonEventHandler(this.OnItemDoubleClick);
				((Style)target).Setters.Add(eventSetter);
			}
		}
	}
}
