/*
 * Hosts several WPF views, value converters and a notification view model. The reorder dialog
 * implements drag-to-reorder on its ListBox: a press records a start point and the item under the
 * cursor, a move past the system drag thresholds starts a drag with mouse capture and a floating
 * preview, and each move onto another item moves the dragged item to that item's index; a release,
 * or leaving the list mid-drag, resets the shared drag fields. Views that take a view model assign
 * it as DataContext before InitializeComponent, and two of them wire Loaded and Unloaded through a
 * small context object holding the view and view model. The converters format a decimal with
 * optional precision, space out camel-case text and map a string to a chart interval.
 */
namespace QualaFen.Views
{
	internal sealed partial class TradingTabView : global::System.Windows.Controls.UserControl, global::EvtaRia.Misc.ITabOverlay
	{
		public TradingTabView(TradingPageViewModel viewModel)
		{
			// The DataContext is assigned before the XAML loads, so bindings see the view model
			// from the start.
			this.DataContext = viewModel;
			this.InitializeComponent();
		}

		/// <summary>
		/// Satisfies ITabOverlay by exposing the SubDialog element declared in XAML.
		/// </summary>
		public global::EvtaRia.Controls.SubDialogOverlay Overlay
		{
			get
			{
				return this.SubDialog;
			}
		}
	}

	public sealed partial class TradingModeSelectorView : global::System.Windows.Controls.UserControl
	{
		public TradingModeSelectorView()
		{
			this.InitializeComponent();
		}
	}

	public sealed partial class ReorderChartsDialog : global::System.Windows.Controls.UserControl
	{
		public ReorderChartsDialog(ReorderChartsDialogViewModel viewModel)
		{
			this.DataContext = viewModel;
			this.InitializeComponent();
			// Tunneling preview events are used for press and release, so these handlers run
			// before the ListBox handles the click itself.
			this.ItemsListBox.PreviewMouseLeftButtonDown += new global::System.Windows.Input.MouseButtonEventHandler(this.OnItemsPreviewMouseLeftButtonDown);
			this.ItemsListBox.MouseMove += new global::System.Windows.Input.MouseEventHandler(this.OnItemsMouseMove);
			this.ItemsListBox.PreviewMouseLeftButtonUp += new global::System.Windows.Input.MouseButtonEventHandler(this.OnItemsPreviewMouseLeftButtonUp);
			this.ItemsListBox.MouseLeave += new global::System.Windows.Input.MouseEventHandler(this.OnItemsMouseLeave);
		}

		/// <summary>
		/// Positions are in ListBox coordinates. Only a press over an item sets _draggedItem, and
		/// MouseMove needs it before any drag can begin.
		/// </summary>
		private void OnItemsPreviewMouseLeftButtonDown(object sender, global::System.Windows.Input.MouseButtonEventArgs e)
		{
			this._dragStartPoint = e.GetPosition(this.ItemsListBox);
			global::System.Windows.Controls.ListBoxItem listBoxItem = this.GetItemAt(e.GetPosition(this.ItemsListBox));
			if (listBoxItem != null)
			{
				this._draggedItem = listBoxItem.Content;
			}
		}

		private void OnItemsMouseMove(object sender, global::System.Windows.Input.MouseEventArgs e)
		{
			if (e.LeftButton != global::System.Windows.Input.MouseButtonState.Pressed || this._draggedItem == null)
			{
				return;
			}
			if (!this._isDragging)
			{
				global::System.Windows.Point point = e.GetPosition(this.ItemsListBox);
				// Either axis passing its threshold starts the drag. With both thresholds at 4,
				// moving from (10,10) to (13,15) gives a dy of 5, which is over 4, so the drag
				// starts.
				if (global::System.Math.Abs(point.X - this._dragStartPoint.X) > global::System.Windows.SystemParameters.MinimumHorizontalDragDistance || global::System.Math.Abs(point.Y - this._dragStartPoint.Y) > global::System.Windows.SystemParameters.MinimumVerticalDragDistance)
				{
					this.StartDrag();
				}
			}
			// This is not an else branch: the move that starts the drag also positions the preview
			// and may already reorder.
			if (this._isDragging)
			{
				global::System.Windows.Point position = e.GetPosition(this.ItemsListBox);
				ReorderChartsDialog.DragPreviewAdorner dragAdorner = this._dragAdorner;
				if (dragAdorner != null)
				{
					dragAdorner.UpdatePosition(position);
				}
				global::System.Windows.Controls.ListBoxItem listBoxItem = this.GetItemAt(position);
				// Content is compared by reference. Once the dragged item sits under the cursor,
				// hovering it does nothing, so each crossing onto a different item causes one
				// move.
				if (listBoxItem != null && listBoxItem.Content != this._draggedItem)
				{
					this.MoveItem(listBoxItem.Content);
				}
			}
		}

		private void OnItemsPreviewMouseLeftButtonUp(object sender, global::System.Windows.Input.MouseButtonEventArgs e)
		{
			// Runs on every release, so a click that never became a drag still clears the pending
			// item.
			this.EndDrag();
		}

		private void OnItemsMouseLeave(object sender, global::System.Windows.Input.MouseEventArgs e)
		{
			if (this._isDragging)
			{
				this.EndDrag();
			}
		}

		/// <summary>
		/// Mouse capture keeps move and release events coming to the ListBox while the pointer is
		/// outside it. If the container or adorner layer cannot be found, the drag still proceeds
		/// without a preview.
		/// </summary>
		private void StartDrag()
		{
			this._isDragging = true;
			this.ItemsListBox.CaptureMouse();
			global::System.Windows.Controls.ListBoxItem listBoxItem = this.GetContainer(this._draggedItem);
			if (listBoxItem != null)
			{
				global::System.Windows.Documents.AdornerLayer adornerLayer = global::System.Windows.Documents.AdornerLayer.GetAdornerLayer(this.ItemsListBox);
				if (adornerLayer != null)
				{
					this._dragAdorner = new ReorderChartsDialog.DragPreviewAdorner(this.ItemsListBox, listBoxItem);
					adornerLayer.Add(this._dragAdorner);
				}
			}
		}

		private void EndDrag()
		{
			// Adorner removal and capture release happen only for an active drag. The item and
			// start point are reset in every case.
			if (this._isDragging)
			{
				global::System.Windows.Documents.AdornerLayer adornerLayer = global::System.Windows.Documents.AdornerLayer.GetAdornerLayer(this.ItemsListBox);
				if (adornerLayer != null && this._dragAdorner != null)
				{
					adornerLayer.Remove(this._dragAdorner);
					this._dragAdorner = null;
				}
				global::System.Windows.Controls.ListBox listBox = this.ItemsListBox;
				if (listBox != null)
				{
					listBox.ReleaseMouseCapture();
				}
				this._isDragging = false;
			}
			this._draggedItem = null;
			this._dragStartPoint = default(global::System.Windows.Point);
		}

		/// <summary>
		/// Removes the item and then inserts it at the target's original index. For [A,B,C,D],
		/// dragging A over C gives [B,C,A,D]. Dragging D over B gives [A,D,B,C].
		/// </summary>
		private void MoveItem(object target)
		{
			if (this.ItemsListBox.ItemsSource != null)
			{
				global::System.Collections.IList list = this.ItemsListBox.ItemsSource as global::System.Collections.IList;
				// A bound source must be a mutable, resizable IList; for example, an array is
				// fixed-size, so nothing moves.
				if (list == null || list.IsReadOnly || list.IsFixedSize)
				{
					return;
				}
				int draggedIndex = list.IndexOf(this._draggedItem);
				int targetIndex = list.IndexOf(target);
				if (draggedIndex >= 0 && targetIndex >= 0 && draggedIndex != targetIndex)
				{
					list.RemoveAt(draggedIndex);
					list.Insert(targetIndex, this._draggedItem);
					return;
				}
			}
			else
			{
				// Without an ItemsSource, Items holds the entries directly and can be edited in
				// place.
				global::System.Windows.Controls.ItemCollection items = this.ItemsListBox.Items;
				int draggedIndex = items.IndexOf(this._draggedItem);
				int targetIndex = items.IndexOf(target);
				if (draggedIndex >= 0 && targetIndex >= 0 && draggedIndex != targetIndex)
				{
					items.RemoveAt(draggedIndex);
					items.Insert(targetIndex, this._draggedItem);
				}
			}
		}

		private global::System.Windows.Controls.ListBoxItem GetContainer(object item)
		{
			global::System.Windows.Controls.ListBox listBox = this.ItemsListBox;
			// Yields null when the ListBox is missing or no container exists for the item.
			return ((listBox != null) ? listBox.ItemContainerGenerator.ContainerFromItem(item) : null) as global::System.Windows.Controls.ListBoxItem;
		}

		/// <summary>
		/// Walks up visual parents and returns the element itself if it already matches; it returns
		/// null when no ancestor of type T exists.
		/// </summary>
		private static T FindAncestor<T>(global::System.Windows.DependencyObject element) where T : global::System.Windows.DependencyObject
		{
			while (element != null)
			{
				T ancestor = element as T;
				if (ancestor != null)
				{
					return ancestor;
				}
				element = global::System.Windows.Media.VisualTreeHelper.GetParent(element);
			}
			return default(T);
		}

		/// <summary>
		/// The press position, reset to (0,0) by EndDrag.
		/// </summary>
		private global::System.Windows.Point _dragStartPoint;

		private bool _isDragging;

		/// <summary>
		/// Holds the data item (the container's Content), not the ListBoxItem.
		/// </summary>
		private object _draggedItem;

		private ReorderChartsDialog.DragPreviewAdorner _dragAdorner;

		private sealed partial class DragPreviewAdorner : global::System.Windows.Documents.Adorner
		{
			public DragPreviewAdorner(global::System.Windows.UIElement adornedElement, global::System.Windows.UIElement draggedElement)
				: base(adornedElement)
			{
				// The preview sits under the cursor, so it must not take mouse input from the list
				// beneath it.
				this.IsHitTestVisible = false;
				// The VisualBrush paints the live container visual, and Stretch.None keeps it at
				// natural size.
				this._visualBrush = new global::System.Windows.Media.VisualBrush(draggedElement)
				{
					Opacity = 1.0,
					Stretch = global::System.Windows.Media.Stretch.None
				};
				// The size is captured once, so later layout changes to the item do not resize the
				// preview.
				this._size = draggedElement.RenderSize;
				// The resource may be absent or not a Brush; the field is then null and OnRender
				// skips the background.
				this._backgroundBrush = (global::System.Windows.Application.Current.Resources["Background60Brush"] as global::System.Windows.Media.Brush);
			}

			protected override void OnRender(global::System.Windows.Media.DrawingContext drawingContext)
			{
				// Centers the rect on _position: a 200x40 item at (120,50) spans x 20–220 and y
				// 30–70.
				global::System.Windows.Rect rect = new global::System.Windows.Rect(this._position.X - this._size.Width / 2.0, this._position.Y - this._size.Height / 2.0, this._size.Width, this._size.Height);
				if (this._backgroundBrush != null)
				{
					// The background is drawn first so the item snapshot lies over it; both use a
					// corner radius of 10.
					drawingContext.DrawRoundedRectangle(this._backgroundBrush, null, rect, 10.0, 10.0);
				}
				drawingContext.DrawRoundedRectangle(this._visualBrush, null, rect, 10.0, 10.0);
			}

			private readonly global::System.Windows.Media.VisualBrush _visualBrush;

			private readonly global::System.Windows.Media.Brush _backgroundBrush;

			private global::System.Windows.Point _position;

			private readonly global::System.Windows.Size _size;
		}
	}

	internal sealed partial class AlertsPageDialog : global::System.Windows.Controls.UserControl
	{
		public AlertsPageDialog(AlertsViewModel viewModel)
		{
			// The context object carries both the view and the view model into the Loaded and
			// Unloaded handlers.
			AlertsPageDialog.AlertsPageContext context = new AlertsPageDialog.AlertsPageContext();
			context.ViewModel = viewModel;
			context.View = this;
			this.DataContext = context.ViewModel;
			this.InitializeComponent();
			this.Loaded += new global::System.Windows.RoutedEventHandler(context.OnLoaded);
			this.Unloaded += new global::System.Windows.RoutedEventHandler(context.OnUnloaded);
		}

		private void OnSearchBoxPreviewKeyDown(object sender, global::System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key != global::System.Windows.Input.Key.Escape)
			{
				return;
			}
			AlertsViewModel alertsViewModel = this.DataContext as AlertsViewModel;
			if (alertsViewModel != null && alertsViewModel.ToggleSearchCommand.CanExecute(null))
			{
				alertsViewModel.ToggleSearchCommand.Execute(null);
			}
			// Escape is marked handled even when the command cannot run or the DataContext is not
			// an AlertsViewModel, so it goes no further.
			e.Handled = true;
		}

		private void OnSearchBoxIsVisibleChanged(object sender, global::System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// Showing the box focuses it and selects its text so that typing replaces the query;
			// hiding it returns focus to the dialog. The cast assumes the sender is a TextBox.
			if ((bool)e.NewValue)
			{
				global::System.Windows.Controls.TextBox textBox = (global::System.Windows.Controls.TextBox)sender;
				textBox.Focus();
				textBox.SelectAll();
				return;
			}
			this.Focus();
		}

		private CommandBindingsManager _commandBindings;

		private sealed partial class AlertsPageContext
		{
			public AlertsPageDialog View;

			public AlertsViewModel ViewModel;
		}
	}

	public sealed class DecimalFormatConverter : global::System.Windows.Data.IMultiValueConverter
	{
		public object Convert(object[] values, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
		{
			global::System.Nullable<decimal> value = null;
			global::System.Nullable<int> decimals = null;
			// ElementAtOrDefault yields null for missing positions. Only a boxed decimal and a
			// boxed int are accepted, so {1.5m, 2} formats but a double 1.5 returns an empty
			// string.
			object item = global::System.Linq.Enumerable.ElementAtOrDefault<object>(values, 0);
			if (item is decimal)
			{
				value = (decimal)item;
			}
			item = global::System.Linq.Enumerable.ElementAtOrDefault<object>(values, 1);
			if (item is int)
			{
				decimals = (int)item;
			}
			if (!value.HasValue)
			{
				return string.Empty;
			}
			return global::Ixvanix.Common.Helpers.DecimalFormatter.Format(value, decimals);
		}

		public object[] ConvertBack(object value, global::System.Type[] targetTypes, object parameter, global::System.Globalization.CultureInfo culture)
		{
			// The binding is one-way only.
			throw new global::System.NotSupportedException();
		}
	}

	public sealed class CamelCaseSpaceConverter : global::Ixvanix.App.Views.Converters.ValueConverterMarkupExtension<CamelCaseSpaceConverter>
	{
		public override object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
		{
			if (value == null || value.ToString() == null)
			{
				return null;
			}
			// \B skips a capital at the very start, so "StopLossOrder" becomes "Stop Loss Order"
			// and "HTTPServer" becomes "H T T P Server".
			return global::System.Text.RegularExpressions.Regex.Replace(value.ToString(), "(\\B[A-Z])", " $1");
		}
	}

	/// <summary>
	/// Each property reads the wrapped notification when asked, and the shown code raises no change
	/// notifications.
	/// </summary>
	public sealed class ChromeNotificationViewModel : global::GalaSoft.MvvmLight.ViewModelBase
	{
		public ChromeNotificationViewModel(global::Ixvanix.Models.Models.ChromeNotification notification)
		{
			this._notification = notification;
		}

		public string Title
		{
			get
			{
				return this._notification.Title;
			}
		}

		public global::Ixvanix.Models.Enums.ChromeNotificationType Type
		{
			get
			{
				return this._notification.Type;
			}
		}

		public string Content
		{
			get
			{
				return this._notification.Content;
			}
		}

		public global::System.DateTime DateTime
		{
			get
			{
				return this._notification.Time;
			}
		}

		public string Time
		{
			get
			{
				// The short time pattern comes from the current culture.
				return this.DateTime.ToShortTimeString();
			}
		}

		private readonly global::Ixvanix.Models.Models.ChromeNotification _notification;
	}

	internal sealed partial class MultiChartsDialog : global::System.Windows.Controls.UserControl
	{
		internal MultiChartsDialog(MultiChartDialogViewModel viewModel)
		{
			// Follows the same context pattern as AlertsPageDialog.
			MultiChartsDialog.MultiChartsDialogContext context = new MultiChartsDialog.MultiChartsDialogContext();
			context.ViewModel = viewModel;
			context.Owner = this;
			this.DataContext = context.ViewModel;
			this.InitializeComponent();
			this.Loaded += new global::System.Windows.RoutedEventHandler(context.OnLoaded);
			this.Unloaded += new global::System.Windows.RoutedEventHandler(context.OnUnloaded);
		}

		[global::System.Diagnostics.DebuggerNonUserCode]
		[global::System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal global::System.Delegate CreateBindingDelegate(global::System.Type delegateType, string handler)
		{
			// Creates a delegate of the requested type, bound to this instance, for the named
			// method.
			return global::System.Delegate.CreateDelegate(delegateType, this, handler);
		}

		private CommandBindingsManager _commandBindings;

		private sealed partial class MultiChartsDialogContext
		{
			public MultiChartsDialog Owner;

			public MultiChartDialogViewModel ViewModel;
		}
	}

	public sealed class StringValueConverter : global::Ixvanix.App.Views.Converters.ValueConverterMarkupExtension<StringValueConverter>
	{
		public StringValueConverter()
		{
		}

		public override object Convert(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
		{
			// A non-string value is passed on as null.
			return ChartResolutionFormatter.ToChartInterval(value as string);
		}
	}
}
