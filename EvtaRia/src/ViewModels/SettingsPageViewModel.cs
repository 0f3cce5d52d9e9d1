/*
 * A settings page that shows dialog view models as tabs, with grouped pages nested in a single
 * tab. SettingsPageViewModel holds the tab list and a header margin for each page;
 * RefreshMarginsMap fills these margins, walking groups recursively. SettingsPageView builds a
 * left-docked TabControl in code: each header binds Title, gets its margin through
 * MarginConverter, and each content area shows the page's Control. A group's view stacks the title
 * and Control of each child inside a scroll viewer. WaitUntilLoaded's task completes the first
 * time OnLoaded runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using EvtaRia.Views;

namespace EvtaRia.ViewModels
{
    /// <summary>A page of settings dialogs, one tab each (Items); WaitUntilLoaded completes once the page has loaded.</summary>
    public class SettingsPageViewModel : DialogViewModel<SettingsPageView>
    {
        /// <summary>
        /// TrySetResult is used in OnLoaded so that a second load does not throw; the task stays
        /// completed.
        /// </summary>
        private readonly TaskCompletionSource<bool> _loaded = new TaskCompletionSource<bool>();

        /// <summary>
        /// Subclasses replace this collection in their constructor, then call RefreshMarginsMap
        /// with it.
        /// </summary>
        public ObservableCollection<DialogViewModel> Items { get; protected set; } = new ObservableCollection<DialogViewModel>();

        /// <summary>Margin of each page's tab header: pages inside a group (ParentSettingsDialogViewModel) are indented.</summary>
        public Dictionary<DialogViewModel, Thickness> MarginsMap { get; } = new Dictionary<DialogViewModel, Thickness>();

        public Task WaitUntilLoaded() => _loaded.Task;

        /// <summary>
        /// Writes a left indent for every item, adding 12 for each level of grouping. A top-level
        /// page gets 0, a page in a group gets 12, and a page in a group inside that group gets 24.
        /// Entries are overwritten but never removed.
        /// </summary>
        protected void RefreshMarginsMap(IEnumerable<DialogViewModel> items, double indent = 0)
        {
            foreach (var item in items)
            {
                MarginsMap[item] = new Thickness(indent, 0, 0, 0);
                // Recurses into the group's own Items, so nested pages are indented more than
                // their group.
                if (item is ParentSettingsDialogViewModel parent) RefreshMarginsMap(parent.Items, indent + 12);
            }
        }

        protected override Task OnLoaded()
        {
            // Completes the task returned by WaitUntilLoaded.
            _loaded.TrySetResult(true);
            return base.OnLoaded();
        }
    }

    /// <summary>A settings group: its pages shown one under the other under a title (text given by the caller, localized there).</summary>
    public class ParentSettingsDialogViewModel : DialogViewModel<ParentSettingsDialogView>
    {
        /// <summary>
        /// Keeps the given collection itself rather than a copy.
        /// </summary>
        public ParentSettingsDialogViewModel(string titleKey, ObservableCollection<DialogViewModel> items)
        {
            TitleKey = titleKey;
            Items = items;
        }

        public string TitleKey { get; }
        public ObservableCollection<DialogViewModel> Items { get; }
        /// <summary>
        /// The title is TitleKey returned as it is, so callers pass the text to show.
        /// </summary>
        public override string Title => TitleKey;
    }
}

namespace EvtaRia.Views
{
    using EvtaRia.ViewModels;

    /// <summary>Tabs on the left (dialog titles), the selected dialog's view on the right.</summary>
    public sealed class SettingsPageView : UserControl
    {
        public SettingsPageView(SettingsPageViewModel vm)
        {
            // ItemsSource is assigned once here, so Items must already be the final collection
            // when the view is built.
            TabControl = new TabControl { TabStripPlacement = Dock.Left, ItemsSource = vm.Items };
            var header = new FrameworkElementFactory(typeof(TextBlock));
            header.SetBinding(TextBlock.TextProperty, new Binding(nameof(DialogViewModel.Title)));
            // A binding with no path uses the item itself, which the converter looks up in
            // MarginsMap. Dictionary raises no change events, so the map should be filled before
            // headers render.
            header.SetBinding(FrameworkElement.MarginProperty, new Binding { Converter = new MarginConverter(vm) });
            TabControl.ItemTemplate = new DataTemplate { VisualTree = header };
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            // Each tab shows the selected page's Control.
            content.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(DialogViewModel.Control)));
            TabControl.ContentTemplate = new DataTemplate { VisualTree = content };
            Content = TabControl;
        }

        public TabControl TabControl { get; }
    }

    /// <summary>
    /// Works one way only: an item missing from MarginsMap, or a value that is not a
    /// DialogViewModel, gets a zero Thickness.
    /// </summary>
    internal sealed class MarginConverter : IValueConverter
    {
        private readonly SettingsPageViewModel _page;
        public MarginConverter(SettingsPageViewModel page) => _page = page;

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
            value is DialogViewModel item && _page.MarginsMap.TryGetValue(item, out var margin) ? margin : new Thickness();

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
            throw new System.NotSupportedException();
    }

    public sealed class ParentSettingsDialogView : UserControl
    {
        public ParentSettingsDialogView(ParentSettingsDialogViewModel vm)
        {
            var panel = new StackPanel();
            // Reads Items once when the view is built, so children added later are not shown.
            foreach (var item in vm.Items)
            {
                panel.Children.Add(ViewParts.Text(item.Title, true));
                panel.Children.Add(item.Control);
            }
            Content = new ScrollViewer { Content = panel };
        }
    }
}
