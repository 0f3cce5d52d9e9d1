/*
 * Builds the stock dialog views in code from a few ViewParts helpers: wrapped text blocks,
 * right-aligned button rows and vertical stacks. Each view takes its view model in its
 * constructor, which DialogViewModel's reflection-based creation supplies, and wires its buttons
 * to that model's commands. TitledDialogView hosts the inner dialog's own Control below a header
 * bound to the inner title.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using EvtaRia.ViewModels;

namespace EvtaRia.Views
{
    /// <summary>Code-only views of the framework dialogs.</summary>
    internal static class ViewParts
    {
        /// <summary>
        /// Text wraps at a width of 560 and leaves a margin of 12 below, separating it from the
        /// next element.
        /// </summary>
        public static TextBlock Text(string text, bool bold = false) => new TextBlock
        {
            Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 560, Margin = new Thickness(0, 0, 0, 12),
            FontWeight = bold ? FontWeights.SemiBold : FontWeights.Normal
        };

        public static Button Button(string text, ICommand command, object parameter = null) => new Button
        {
            Content = text, Command = command, CommandParameter = parameter, MinWidth = 72,
            Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(10, 2, 10, 2)
        };

        public static StackPanel Stack(params UIElement[] children)
        {
            var panel = new StackPanel();
            // Null children are skipped, so callers can pass an optional element as null, as
            // BusyDialogView does when there is no message.
            foreach (var child in children) if (child != null) panel.Children.Add(child);
            return panel;
        }

        /// <summary>
        /// Skips nulls the same way, but lays the buttons out horizontally and aligns them right.
        /// </summary>
        public static StackPanel Buttons(params UIElement[] buttons)
        {
            var panel = Stack(buttons);
            panel.Orientation = Orientation.Horizontal;
            panel.HorizontalAlignment = HorizontalAlignment.Right;
            return panel;
        }
    }

    internal sealed class TitledDialogView : UserControl
    {
        public TitledDialogView(TitledDialogViewModel vm)
        {
            var title = ViewParts.Text(null, true);
            // Bound to Inner.Title instead of copied, so the header updates if the inner view
            // model raises PropertyChanged for Title.
            title.SetBinding(TextBlock.TextProperty, new Binding("Inner.Title") { Source = vm });
            var header = new DockPanel { LastChildFill = true };
            if (vm.DisplayClosing)
            {
                // The button uses the inner dialog's CloseCommand, so the inner OnClosing is
                // consulted before the frame closes.
                var close = ViewParts.Button("\u2715", vm.Inner.CloseCommand);
                close.MinWidth = 0;
                close.VerticalAlignment = VerticalAlignment.Top;
                // The button is docked right and added before the title, so with LastChildFill the
                // title fills the remaining width.
                DockPanel.SetDock(close, Dock.Right);
                header.Children.Add(close);
            }
            header.Children.Add(title);
            var root = new DockPanel();
            DockPanel.SetDock(header, Dock.Top);
            root.Children.Add(header);
            // Reading Inner.Control creates the inner view on first access; as the last child of
            // the root DockPanel, it fills the area below the header.
            root.Children.Add(vm.Inner.Control);
            Content = root;
        }
    }

    internal sealed class TextMessageDialogView : UserControl
    {
        public TextMessageDialogView(TextMessageDialogViewModel vm)
        {
            var buttons = ViewParts.Buttons();
            void Add(string text, MessageBoxResult result) => buttons.Children.Add(ViewParts.Button(text, vm.AnswerCommand, result));
            // Each button passes its MessageBoxResult as the command parameter. Any other value,
            // OK included, falls back to a single OK button.
            switch (vm.Buttons)
            {
                case MessageBoxButton.OKCancel: Add("OK", MessageBoxResult.OK); Add("Cancel", MessageBoxResult.Cancel); break;
                case MessageBoxButton.YesNo: Add("Yes", MessageBoxResult.Yes); Add("No", MessageBoxResult.No); break;
                case MessageBoxButton.YesNoCancel: Add("Yes", MessageBoxResult.Yes); Add("No", MessageBoxResult.No); Add("Cancel", MessageBoxResult.Cancel); break;
                default: Add("OK", MessageBoxResult.OK); break;
            }
            Content = ViewParts.Stack(ViewParts.Text(vm.Text), buttons);
        }
    }

    internal sealed class ErrorMessageDialogView : UserControl
    {
        public ErrorMessageDialogView(ErrorMessageDialogViewModel vm)
        {
            // Both buttons close the dialog: Send log sends first and closes with true, while OK
            // closes with false through CloseCommand. Send log is disabled when no service is set.
            Content = ViewParts.Stack(ViewParts.Text(vm.Text),
                ViewParts.Buttons(ViewParts.Button("Send log", vm.SendLogCommand), ViewParts.Button("OK", vm.CloseCommand)));
        }
    }

    internal sealed class BusyDialogView : UserControl
    {
        public BusyDialogView(BusyDialogViewModel vm)
        {
            Content = ViewParts.Stack(new ProgressBar { IsIndeterminate = true, Height = 4, Width = 240, Margin = new Thickness(0, 0, 0, 12) },
                vm.Message == null ? null : ViewParts.Text(vm.Message));
        }
    }
}
