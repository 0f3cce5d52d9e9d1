/*
 * Extends ListView so that presses and double-clicks on an item run bindable commands. A
 * right-click on an item opens a menu built from a shared list of MenuItem, with the item's data
 * as command parameter. Context menus can be suppressed for items or for the whole list. A header
 * ScrollViewer from the template is kept horizontally in line with the main one.
 */
namespace EvtaRia.Controls {
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using EvtaRia.Misc;
    using MenuItem = EvtaRia.Misc.MenuItem;

    public class GridListView : ListView {
        public static readonly DependencyProperty ItemContextMenuProperty =
            DependencyProperty.Register(nameof(ItemContextMenu), typeof(List<MenuItem>), typeof(GridListView), new PropertyMetadata(null));

        public static readonly DependencyProperty ItemClickCommandProperty =
            DependencyProperty.Register(nameof(ItemClickCommand), typeof(ICommand), typeof(GridListView), new PropertyMetadata(null));

        public static readonly DependencyProperty PreventItemContextMenuProperty =
            DependencyProperty.Register(nameof(PreventItemContextMenu), typeof(bool), typeof(GridListView), new PropertyMetadata(false));

        public static readonly DependencyProperty ItemDblClickCommandProperty =
            DependencyProperty.Register(nameof(ItemDblClickCommand), typeof(ICommand), typeof(GridListView), new PropertyMetadata(null));

        public static readonly DependencyProperty PreventContextMenuProperty =
            DependencyProperty.Register(nameof(PreventContextMenu), typeof(bool), typeof(GridListView), new PropertyMetadata(false));

        private ScrollViewer _headersScrollViewer;

        private ScrollViewer _mainScrollViewer;

        /// <summary>
        /// The handler runs for menus opening anywhere in the list, so both suppression flags are
        /// checked there.
        /// </summary>
        public GridListView() {
            ContextMenuOpening += OnContextMenuOpening;
        }

        public bool PreventItemContextMenu {
            get => (bool)GetValue(PreventItemContextMenuProperty);
            set => SetValue(PreventItemContextMenuProperty, value);
        }

        public ICommand ItemDblClickCommand {
            get => (ICommand)GetValue(ItemDblClickCommandProperty);
            set => SetValue(ItemDblClickCommandProperty, value);
        }

        /// <summary>
        /// Fires only when FindParent reports an enclosing ListViewItem for the source. The command
        /// receives the event args, not the item's data.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)  {
            if (GuiUtils.FindParent<ListViewItem>(e.OriginalSource as DependencyObject) != null) {
                ItemDblClickCommand?.Execute(e);
            }

            base.OnMouseDoubleClick(e);
        }

        public bool PreventContextMenu {
            get => (bool)GetValue(PreventContextMenuProperty);
            set => SetValue(PreventContextMenuProperty, value);
        }

        public ICommand ItemClickCommand {
            get => (ICommand)GetValue(ItemClickCommandProperty);
            set => SetValue(ItemClickCommandProperty, value);
        }

        public List<MenuItem> ItemContextMenu 
        {
            get => (List<MenuItem>)GetValue(ItemContextMenuProperty);
            set => SetValue(ItemContextMenuProperty, value);
        }
        

        /// <summary>
        /// On an item, the menu is cancelled when the item has no ContextMenu of its own or
        /// PreventItemContextMenu is set. An item that passes still falls through to
        /// PreventContextMenu, which cancels menus everywhere.
        /// </summary>
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e) {
            var item = GuiUtils.FindParent<ListViewItem>(e.OriginalSource as FrameworkElement);
            if (item != null) {
                if (item.ContextMenu == null || PreventItemContextMenu) {
                    e.Handled = true;
                    return;
                }
            }

            if (PreventContextMenu) e.Handled = true;
        }

        /// <summary>
        /// This runs in the tunnelling preview phase, so ItemClickCommand fires before the item
        /// itself sees the press. The event args are its parameter.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)  {
            if (GuiUtils.FindParent<ListViewItem>(e.OriginalSource as DependencyObject) != null) {
                ItemClickCommand?.Execute(e);
            }

            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Does nothing unless ItemContextMenu is set and the press is on an item. The same
        /// MenuItem objects are reused for every menu, so their CommandParameter is overwritten
        /// with the data of the latest item clicked.
        /// </summary>
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e) {
            if (ItemContextMenu == null) return;
            var item = GuiUtils.FindParent<ListViewItem>(e.OriginalSource as DependencyObject);
            if (item != null) {
                foreach (var menuItem in ItemContextMenu) {
                    menuItem.CommandParameter = item.DataContext;
                }

                // Selects the clicked item's data. IndexOf gives -1 when the data is not in Items,
                // and that clears the selection.
                SelectedIndex = Items.IndexOf(item.DataContext);
                // A new ContextMenu is created and opened directly against the item each time,
                // separately from the ContextMenuOpening path.
                var contextMenu = new ContextMenu();
                contextMenu.ItemsSource = ItemContextMenu;
                contextMenu.PlacementTarget = item;
                contextMenu.IsOpen = true;
            }
            
            base.OnMouseLeftButtonDown(e);
        }

        /// <summary>
        /// Both parts are optional. Without PART_ScrollViewer no syncing happens, and without
        /// PART_HeadersScrollViewer the handler has nothing to move.
        /// </summary>
        public override void OnApplyTemplate() {
            _mainScrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            _headersScrollViewer = GetTemplateChild("PART_HeadersScrollViewer") as ScrollViewer;
            if (_mainScrollViewer != null) {
                _mainScrollViewer.ScrollChanged += _mainScrollViewer_ScrollChanged;
            }

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Copies the main horizontal offset to the headers only when the two differ. With no
        /// header viewer the comparison is true, but the null-conditional call does nothing.
        /// </summary>
        private void _mainScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            if (_headersScrollViewer?.HorizontalOffset != _mainScrollViewer.HorizontalOffset) {
                _headersScrollViewer?.ScrollToHorizontalOffset(_mainScrollViewer.HorizontalOffset);
            }
        }
    }
}
