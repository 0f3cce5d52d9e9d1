using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EvtaRia.Controls;
using EvtaRia.Controls.TabsControl;
using EvtaRia.Misc;
using EvtaRia.ViewModels;

namespace EvtaRia.Views
{
    /// <summary>A window with a header row (extra buttons on the right) and a message hook (MsgWnd).</summary>
    public class CustomChromeWindow : Window
    {
        public CustomChromeWindow()
        {
            MsgWnd = new MessageWindow(this);
        }

        public StackPanel AdditionalButtonsContainer { get; } = new StackPanel { Orientation = Orientation.Horizontal };

        public MessageWindow MsgWnd { get; }
    }

    /// <summary>
    /// The main window: header (main menu, new-tab button, extra buttons), the dialog tabs, and the
    /// window-wide overlays. Setting a TabbedWindowViewModel as DataContext attaches it.
    /// </summary>
    public class TabbedWindow : CustomChromeWindow
    {
        private readonly ContentControl _menuHost = new ContentControl();

        public TabbedWindow()
        {
            var defaultMenu = new Menu();
            defaultMenu.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(TabbedWindowViewModel.MainMenuItems)));
            _menuHost.Content = defaultMenu;

            var newTab = new Button { Content = "+", Padding = new Thickness(8, 0, 8, 0), Margin = new Thickness(6, 0, 6, 0) };
            newTab.Click += (s, _) => TabsControlManager.Instance.RaiseNewTabClicked(s);

            var header = new DockPanel();
            DockPanel.SetDock(AdditionalButtonsContainer, Dock.Right);
            header.Children.Add(AdditionalButtonsContainer);
            header.Children.Add(_menuHost);
            header.Children.Add(newTab);
            header.Children.Add(new Border());

            var body = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            body.Children.Add(header);
            body.Children.Add(TabControl);

            var root = new Grid();
            foreach (UIElement layer in new UIElement[] { body, SubDialogOverlay, PopupOverlay, DialogsControl }) root.Children.Add(layer);
            Content = root;

            DataContextChanged += (_, e) => (e.NewValue as TabbedWindowViewModel)?.Attach(this);
        }

        public TabControl TabControl { get; } = new TabControl();
        public SubDialogOverlay SubDialogOverlay { get; } = new SubDialogOverlay();
        public PopupOverlay PopupOverlay { get; } = new PopupOverlay();
        public DialogsControl DialogsControl { get; } = new DialogsControl();

        /// <summary>Replaces the main menu in the header (e.g. with a DropdownMainMenu).</summary>
        public void SetMainMenu(object menu) => _menuHost.Content = menu;
    }
}
