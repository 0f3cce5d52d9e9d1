using Ixvanix.Models.Models.Chart;
using EvtaRia.Misc;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace QualaFen.Views
{
	internal sealed partial class ChartLayoutPicker : UserControl
	{
		private bool isUpdatingGrid;

		public static readonly DependencyProperty ChoiceProperty = DependencyProperty.Register("Choice", typeof(ChartLayoutChoice), typeof(ChartLayoutPicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ChartLayoutPicker.OnChoiceChanged));

		public static readonly DependencyProperty GridRowsProperty = DependencyProperty.Register("GridRows", typeof(int), typeof(ChartLayoutPicker), new PropertyMetadata(2, ChartLayoutPicker.OnGridSizeChanged));

		public static readonly DependencyProperty GridColumnsProperty = DependencyProperty.Register("GridColumns", typeof(int), typeof(ChartLayoutPicker), new PropertyMetadata(2, ChartLayoutPicker.OnGridSizeChanged));

		public static readonly DependencyProperty CurrentLayoutProperty = DependencyProperty.Register("CurrentLayout", typeof(ChartLayout), typeof(ChartLayoutPicker), new PropertyMetadata(null));

		public static readonly DependencyProperty GridLayoutProperty = DependencyProperty.Register("GridLayout", typeof(ChartLayout), typeof(ChartLayoutPicker), new PropertyMetadata(null));

		public static readonly DependencyProperty IsGridSelectedProperty = DependencyProperty.Register("IsGridSelected", typeof(bool), typeof(ChartLayoutPicker), new PropertyMetadata(true));

		public static readonly DependencyProperty AlignRightProperty = DependencyProperty.Register("AlignRight", typeof(bool), typeof(ChartLayoutPicker), new PropertyMetadata(false));

		private readonly IReadOnlyList<LayoutGroup> groups;

		[SuppressMessage("Microsoft.Design", "CA1501", Justification = "<Pending>")]
		[SuppressMessage("Microsoft.Design", "CA1506", Justification = "<Pending>")]
		public ChartLayoutPicker()
		{
			this.groups = (from layout in ChartLayouts.All
			group layout by layout.ChartCount into g
			select new LayoutGroup(g.Key, (from layout in g
			select new LayoutOption(layout)).ToList<LayoutOption>())).ToList<LayoutGroup>();
			this.InitializeComponent();

			this.LayoutPopup.CustomPopupPlacementCallback = PlacePopup;
			UpdateFromChoice();
		}

		public IReadOnlyList<LayoutGroup> Groups
		{
			get
			{
				return this.groups;
			}
		}

		public System.Windows.Input.ICommand SelectCommand
		{
			get
			{
				return new DelegateCommand<LayoutOption>(SelectOption, null);
			}
		}

		public System.Windows.Input.ICommand SelectGridCommand
		{
			get
			{
				return new DelegateCommand(SelectGrid, null);
			}
		}

		public ChartLayoutChoice Choice
		{
			get
			{
				return (ChartLayoutChoice)GetValue(ChoiceProperty);
			}
			set
			{
				SetValue(ChoiceProperty, value);
			}
		}

		private ChartLayoutChoice GetEffectiveChoice()
		{
			return Choice ?? new ChartLayoutChoice(null, 2, 2);
		}

		public int GridRows
		{
			get
			{
				return (int)GetValue(GridRowsProperty);
			}
			set
			{
				SetValue(GridRowsProperty, value);
			}
		}

		public int GridColumns
		{
			get
			{
				return (int)GetValue(GridColumnsProperty);
			}
			set
			{
				SetValue(GridColumnsProperty, value);
			}
		}

		public ChartLayout CurrentLayout
		{
			get
			{
				return (ChartLayout)GetValue(CurrentLayoutProperty);
			}
			private set
			{
				SetValue(CurrentLayoutProperty, value);
			}
		}

		public ChartLayout GridLayout
		{
			get
			{
				return (ChartLayout)GetValue(GridLayoutProperty);
			}
			private set
			{
				SetValue(GridLayoutProperty, value);
			}
		}

		public bool IsGridSelected
		{
			get
			{
				return (bool)GetValue(IsGridSelectedProperty);
			}
			private set
			{
				SetValue(IsGridSelectedProperty, value);
			}
		}

		public bool AlignRight
		{
			get
			{
				return (bool)GetValue(AlignRightProperty);
			}
			set
			{
				SetValue(AlignRightProperty, value);
			}
		}

		private static void OnChoiceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			((ChartLayoutPicker)dependencyObject).UpdateFromChoice();
		}

		private static void OnGridSizeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			ChartLayoutPicker obj = (ChartLayoutPicker)dependencyObject;
			if (obj.isUpdatingGrid)
			{
				return;
			}
			obj.Choice = new ChartLayoutChoice(null, obj.GridRows, obj.GridColumns);
		}

		private void UpdateFromChoice()
		{
			ChartLayoutChoice value = this.GetEffectiveChoice();
			isUpdatingGrid = true;
			try
			{
				GridRows = value.Rows;
				GridColumns = value.Columns;
			}
			finally
			{
				isUpdatingGrid = false;
			}
			GridLayout = ChartLayout.Grid(value.Rows, value.Columns);
			CurrentLayout = value.Layout;
			IsGridSelected = value.LayoutId == null;
			foreach (LayoutOption item in this.Groups.SelectMany((LayoutGroup group) => group.Options))
			{
				item.IsSelected = (item.Layout.Id == value.LayoutId);
			}
		}

		private CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
		{
			double num = AlignRight ? (targetSize.Width - popupSize.Width) : 0.0;
			return new CustomPopupPlacement[1]
			{
				new CustomPopupPlacement(new Point(num, targetSize.Height + 2.0), PopupPrimaryAxis.Horizontal)
			};
		}

		[DebuggerNonUserCode]
		[GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
		internal Delegate CreateHandler(Type delegateType, string handler)
		{
			return Delegate.CreateDelegate(delegateType, this, handler);
		}

		private void SelectOption(LayoutOption option)
		{
			if (option == null)
			{
				return;
			}
			Choice = new ChartLayoutChoice(option.Layout.Id, this.GetEffectiveChoice().Rows, this.GetEffectiveChoice().Columns);
			this.LayoutPopup.IsOpen = false;
		}

		private void SelectGrid()
		{
			Choice = new ChartLayoutChoice(null, this.GetEffectiveChoice().Rows, this.GetEffectiveChoice().Columns);
		}

		internal sealed class LayoutGroup
		{
			private readonly int count;

			private readonly IReadOnlyList<LayoutOption> options;

			public LayoutGroup(int count, IReadOnlyList<LayoutOption> options)
			{
				this.count = count;
				this.options = options;
			}

			public int Count
			{
				get
				{
					return this.count;
				}
			}

			public IReadOnlyList<LayoutOption> Options
			{
				get
				{
					return this.options;
				}
			}
		}

		internal sealed class LayoutOption : INotifyPropertyChanged
		{
			private bool isSelected;

			private readonly ChartLayout layout;

			public LayoutOption(ChartLayout layout)
			{
				this.layout = layout;
			}

			public event PropertyChangedEventHandler PropertyChanged;

			public ChartLayout Layout
			{
				get
				{
					return this.layout;
				}
			}

			public bool IsSelected
			{
				get
				{
					return this.isSelected;
				}
				set
				{
					if (this.isSelected == value)
					{
						return;
					}
					this.isSelected = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
				}
			}
		}
	}
}
