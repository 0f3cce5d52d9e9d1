using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EvtaRia.Misc;
using EvtaRia.ViewModels;

namespace EvtaRia.Controls
{
    public static class TabControlExtensions
    {
        /// <summary>The TabItem for an item of the tab control: the item itself or its generated container.</summary>
        public static TabItem AsTabItem(this TabControl tabControl, object item) =>
            item as TabItem ?? tabControl.ItemContainerGenerator.ContainerFromItem(item) as TabItem;
    }
}

namespace EvtaRia.Controls.TabsControl
{
    /// <summary>A tab that can say how to bring itself back after it was closed.</summary>
    public interface IReopenableTab
    {
        ClosedTab DescribeForReopen();
    }

    /// <summary>What a closed tab leaves behind: its title, a factory (a new view model, or other data), a reopen action and a key.</summary>
    public class ClosedTab
    {
        public ClosedTab(string title, Func<object> factory, Action reopen, string key)
        {
            Title = title;
            Factory = factory;
            Reopen = reopen;
            Key = key;
        }

        public string Title { get; }
        public Func<object> Factory { get; }
        public Action Reopen { get; }
        public string Key { get; }
    }

    /// <summary>A tab showing a dialog view model: header with icon, title and close button; content is the view.</summary>
    public class ChromeTabItem : TabItem
    {
        public ChromeTabItem(DialogViewModel viewModel)
        {
            ViewModel = viewModel;
            var icon = new ContentPresenter { Width = 16, Height = 16, Margin = new Thickness(0, 0, 6, 0) };
            icon.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(DialogViewModel.Icon)) { Source = viewModel });
            var title = new TextBlock { VerticalAlignment = VerticalAlignment.Center, MaxWidth = 200, TextTrimming = TextTrimming.CharacterEllipsis };
            title.SetBinding(TextBlock.TextProperty, new Binding(nameof(DialogViewModel.Title)) { Source = viewModel });
            var close = new Button { Content = "\u2715", Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(3, 0, 3, 0), Command = viewModel.CloseCommand };
            var header = new StackPanel { Orientation = Orientation.Horizontal };
            header.Children.Add(icon);
            header.Children.Add(title);
            header.Children.Add(close);
            Header = header;
            Content = viewModel.Control;
        }

        public DialogViewModel ViewModel { get; }
    }

    /// <summary>Opens, finds and selects the dialog tabs of the main window's tab control.</summary>
    public class TabsControlManager
    {
        private TabControl _tabControl;

        public static TabsControlManager Instance { get; } = new TabsControlManager();

        /// <summary>Raised when the user asks for a new tab (the window's "+" button).</summary>
        public event EventHandler NewTabClicked;

        public void SetControl(TabControl tabControl) => _tabControl = tabControl;

        internal void RaiseNewTabClicked(object sender) => NewTabClicked?.Invoke(sender, EventArgs.Empty);

        /// <summary>
        /// Adds a tab for the dialog and selects it unless background is set; the tab goes when the dialog closes.
        /// Runs on the UI thread whoever calls it (the HTTP server's handlers do).
        /// </summary>
        public void Open(DialogViewModel dialog, object context = null, bool background = false) => GuiUtils.Invoke(() =>
        {
            if (dialog == null || _tabControl == null) return;
            var tab = new ChromeTabItem(dialog);
            _tabControl.Items.Add(tab);
            EventHandler onClose = null;
            onClose = (_, __) =>
            {
                dialog.CloseRequested -= onClose;
                _tabControl.Items.Remove(tab);
                tab.Content = null;
            };
            dialog.CloseRequested += onClose;
            if (!background || _tabControl.SelectedItem == null) _tabControl.SelectedItem = tab;
        });

        public bool IsOpen(Type type) => Find(type) != null;

        /// <summary>Selects the first tab whose dialog is of exactly this type and returns that dialog (null when none).</summary>
        public object Select(Type type)
        {
            var tab = Find(type);
            if (tab != null) _tabControl.SelectedItem = tab;
            return tab?.ViewModel;
        }

        private ChromeTabItem Find(Type type) => _tabControl?.Items.OfType<ChromeTabItem>().FirstOrDefault(t => t.ViewModel.GetType() == type);
    }
}
