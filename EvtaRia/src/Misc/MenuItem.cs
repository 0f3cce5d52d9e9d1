using System;
using System.Windows.Input;

namespace EvtaRia.Misc
{
    /// <summary>A menu entry usable in context menus, the tray menu and the header menu.</summary>
    public class MenuItem : System.Windows.Controls.MenuItem
    {
        /// <summary>Marks an entry the menu shows emphasised (e.g. "More apps").</summary>
        public bool IsHighlightedItem { get; set; }
    }

    public static class MenuItemFactory
    {
        public static MenuItem Create(string header, ICommand command, object icon = null, object commandParameter = null) =>
            new MenuItem { Header = header, Command = command, Icon = icon, CommandParameter = commandParameter };
    }

    /// <summary>A checkable menu row: the action runs on click, IsChecked is read from the predicate.</summary>
    public class MenuItemViewModel
    {
        private readonly Func<bool> _isChecked;

        public MenuItemViewModel(string header, Action action, Func<bool> isChecked)
        {
            Header = header;
            Command = new DelegateCommand(action);
            _isChecked = isChecked;
        }

        public string Header { get; }
        public ICommand Command { get; }
        public bool IsChecked => _isChecked?.Invoke() ?? false;
    }
}
