using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using EvtaRia.ViewModels;
using EvtaRia.Views;

namespace EvtaRia.Controls
{
    /// <summary>
    /// Shows dialog view models over whatever lies beneath it, newest on top. ShowDialog completes
    /// when the dialog closes. A modal dialog dims and blocks what is under it and closes on a
    /// click there; a static dialog does not close that way.
    /// </summary>
    public class SubDialogOverlay : Grid
    {
        private readonly List<(DialogViewModel vm, Border background, FrameworkElement host)> _layers = new List<(DialogViewModel, Border, FrameworkElement)>();

        /// <summary>Kept for callers that turn it off; dialogs appear without animation.</summary>
        public bool IsAnimationEnabled { get; set; } = true;

        public bool IsBackgroundBorderVisible => _layers.Any(l => l.background != null);

        public static DialogsControl GetDialogsOverlay() => (Application.Current?.MainWindow as TabbedWindow)?.DialogsControl;

        public static SubDialogOverlay GetGlobalOverlay() => (Application.Current?.MainWindow as TabbedWindow)?.SubDialogOverlay;

        public Task ShowDialog(DialogViewModel dialog, bool stretch = false, object context = null, bool isModal = true,
            bool animate = false, Thickness margin = default) => Show(dialog, stretch, isModal, false, margin);

        /// <summary>With hideParent the dialog fills the overlay and covers what is under it.</summary>
        public Task ShowStaticDialog(DialogViewModel dialog, bool hideParent = false, object context = null) =>
            Show(dialog, hideParent, !hideParent, true, default);

        public void CloseAll()
        {
            foreach (var layer in _layers.ToList()) _ = layer.vm.CloseDialog(false);
        }

        /// <summary>Takes a view out of its current parent so it can be shown again elsewhere.</summary>
        internal static void Detach(FrameworkElement control)
        {
            if (control.Parent is Panel panel) panel.Children.Remove(control);
            else if (control.Parent is Decorator decorator) decorator.Child = null;
            else if (control.Parent is ContentControl content) content.Content = null;
        }

        private Task Show(DialogViewModel dialog, bool stretch, bool modal, bool isStatic, Thickness margin)
        {
            var done = new TaskCompletionSource<bool>();
            var control = dialog.Control;
            Detach(control);
            FrameworkElement host = control;
            if (stretch)
            {
                control.Margin = margin;
            }
            else
            {
                host = new Border
                {
                    Child = control, Margin = margin, Padding = new Thickness(16), CornerRadius = new CornerRadius(4),
                    Background = SystemColors.WindowBrush, HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                };
            }

            Border background = null;
            if (modal)
            {
                background = new Border { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)) };
                if (!isStatic) background.MouseLeftButtonDown += (_, __) => _ = dialog.CloseDialog(false);
                Children.Add(background);
            }
            Children.Add(host);
            var layer = (dialog, background, host);
            _layers.Add(layer);

            EventHandler onClose = null;
            onClose = (_, __) =>
            {
                dialog.CloseRequested -= onClose;
                _layers.Remove(layer);
                if (background != null) Children.Remove(background);
                Children.Remove(host);
                if (host is Border border) border.Child = null;
                done.TrySetResult(dialog.DialogResult);
            };
            dialog.CloseRequested += onClose;
            control.Focus();
            return done.Task;
        }
    }

    /// <summary>The window-wide layer where new overlays are made, each above the earlier ones.</summary>
    public class DialogsControl : Grid
    {
        public SubDialogOverlay Create()
        {
            var overlay = new SubDialogOverlay();
            Children.Add(overlay);
            return overlay;
        }
    }

    /// <summary>The window's popup layer (e.g. the settings popup).</summary>
    public static class PopupService
    {
        public static PopupOverlay GetOverlay() => (Application.Current?.MainWindow as TabbedWindow)?.PopupOverlay;
    }

    /// <summary>
    /// Holds popup elements over the window. ShowClosingBorder puts a transparent layer under them
    /// that hides them all when clicked; ClosedAll then reports null. HideAll(keep) reports keep.
    /// </summary>
    public class PopupOverlay : Grid
    {
        private readonly Border _closingBorder = new Border { Background = Brushes.Transparent, Visibility = Visibility.Collapsed };

        public PopupOverlay()
        {
            Children.Add(_closingBorder);
            _closingBorder.MouseLeftButtonDown += (_, __) =>
            {
                HideAll(null);
                HideClosingBorder();
            };
        }

        public event EventHandler<UIElement> ClosedAll;

        public void Add(UIElement element) => Children.Add(element);

        public void HideAll(UIElement keep)
        {
            foreach (UIElement child in Children)
                if (child != _closingBorder && child != keep) child.Visibility = Visibility.Hidden;
            ClosedAll?.Invoke(this, keep);
        }

        public void ShowClosingBorder() => _closingBorder.Visibility = Visibility.Visible;

        public void HideClosingBorder() => _closingBorder.Visibility = Visibility.Collapsed;
    }
}
