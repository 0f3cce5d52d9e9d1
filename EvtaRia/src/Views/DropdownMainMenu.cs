/*
 * Draws a home button with the app icon and a single-entry WPF menu whose dropdown lists the
 * model's entries. Setting Model subscribes to the model's PropertyChanged and calls Refresh on
 * every change, which rebuilds everything, so the control tracks the model without bindings.
 */
using System.Windows;
using System.Windows.Controls;
using EvtaRia.ViewModels;

namespace EvtaRia.Views
{
    /// <summary>The header menu: the app icon (home) and a dropdown with the primary entries, a separator and the secondary ones.</summary>
    public class DropdownMainMenu : UserControl
    {
        private readonly System.Windows.Controls.MenuItem _root = new System.Windows.Controls.MenuItem();
        private readonly Button _home = new Button { Padding = new Thickness(4, 0, 4, 0) };
        private DropdownMenuModel _model;

        public DropdownMainMenu()
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_home);
            var menu = new Menu { VerticalAlignment = VerticalAlignment.Center };
            menu.Items.Add(_root);
            panel.Children.Add(menu);
            Content = panel;
        }

        public DropdownMenuModel Model
        {
            get => _model;
            set
            {
                _model = value;
                _model.PropertyChanged += (s, e) => Refresh();
                Refresh();
            }
        }

        private void Refresh()
        {
            // Without an icon the home button is empty, but it still runs HomeCommand.
            _home.Content = _model.AppIcon == null ? null : new Image { Source = _model.AppIcon, Width = 20, Height = 20 };
            _home.Command = _model.HomeCommand;
            _root.Header = _model.AppName + " \u25BE";
            // Items are cleared and re-added on every refresh, so repeated refreshes don't
            // duplicate entries.
            _root.Items.Clear();
            foreach (var item in _model.PrimaryItems ?? new System.Collections.Generic.List<Misc.MenuItem>()) _root.Items.Add(item);
            // The separator appears only when both groups are non-empty. For example, no primary
            // items and two secondary ones gives just the two entries.
            if (_model.SecondaryItems?.Count > 0 && _root.Items.Count > 0) _root.Items.Add(new Separator());
            foreach (var item in _model.SecondaryItems ?? new System.Collections.Generic.List<Misc.MenuItem>()) _root.Items.Add(item);
        }
    }
}
