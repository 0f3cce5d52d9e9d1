// Stand-in for the Notifications.Wpf package (toast pop-ups; not served by the registry), written from its caller,
// NotificationSettingsHandler (QualaFen). A working WPF toast: NotificationManager.Show puts a card with the
// title and message into the NotificationArea of that name, or, when no such area is on screen, into a small
// topmost window at the bottom right of the desktop; the card goes after its time (or on a click when asked).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Notifications.Wpf
{
    public enum NotificationType { Information, Success, Warning, Error }

    public class NotificationContent
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public NotificationType Type { get; set; }
        public object Icon { get; set; }
        public object Image { get; set; }
        public object UserData { get; set; }
        /// <summary>How long the card stays when Show is given no expiration time.</summary>
        public TimeSpan? Timeout { get; set; }
        /// <summary>A click anywhere on the card closes it.</summary>
        public bool CloseOnClickingArea { get; set; }
    }

    /// <summary>A place in a window where cards appear, found by its Name while it is loaded.</summary>
    public class NotificationArea : ItemsControl
    {
        internal static readonly List<NotificationArea> Live = new List<NotificationArea>();

        public NotificationArea()
        {
            Loaded += (_, __) => Live.Add(this);
            Unloaded += (_, __) => Live.Remove(this);
        }
    }

    public class NotificationManager
    {
        private static Window _desktopWindow;
        private static NotificationArea _desktopArea;
        private readonly Dispatcher _dispatcher;

        public NotificationManager(Dispatcher dispatcher = null)
        {
            _dispatcher = dispatcher ?? Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
        }

        public void Show(object content, string areaName = "", TimeSpan? expirationTime = null)
        {
            if (!_dispatcher.CheckAccess())
            {
                _dispatcher.BeginInvoke(new Action(() => Show(content, areaName, expirationTime)));
                return;
            }

            var data = content as NotificationContent ?? new NotificationContent { Message = content?.ToString() };
            var area = string.IsNullOrEmpty(areaName) ? null : NotificationArea.Live.FirstOrDefault(a => a.Name == areaName);
            area = area ?? DesktopArea();
            var card = Card(data);
            area.Items.Add(card);
            if (area == _desktopArea) _desktopWindow.Show();

            void Close()
            {
                area.Items.Remove(card);
                if (area == _desktopArea && area.Items.Count == 0) _desktopWindow.Hide();
            }

            var timer = new DispatcherTimer(DispatcherPriority.Normal, _dispatcher) { Interval = expirationTime ?? data.Timeout ?? TimeSpan.FromSeconds(5) };
            timer.Tick += (_, __) =>
            {
                timer.Stop();
                Close();
            };
            timer.Start();
            if (data.CloseOnClickingArea) card.MouseLeftButtonUp += (_, __) => Close();
        }

        private static Border Card(NotificationContent data)
        {
            var accent = data.Type == NotificationType.Error ? Colors.IndianRed : data.Type == NotificationType.Warning ? Colors.Orange
                : data.Type == NotificationType.Success ? Colors.SeaGreen : Colors.SteelBlue;
            var text = new StackPanel();
            if (!string.IsNullOrEmpty(data.Title)) text.Children.Add(new TextBlock { Text = data.Title, FontWeight = FontWeights.SemiBold, Foreground = Brushes.White });
            text.Children.Add(new TextBlock { Text = data.Message, TextWrapping = TextWrapping.Wrap, Foreground = Brushes.White });
            return new Border
            {
                Child = text, Width = 320, Margin = new Thickness(8), Padding = new Thickness(12),
                Background = new SolidColorBrush(Color.FromRgb(0x2B, 0x2B, 0x2B)), BorderBrush = new SolidColorBrush(accent),
                BorderThickness = new Thickness(4, 0, 0, 0)
            };
        }

        private static NotificationArea DesktopArea()
        {
            if (_desktopArea != null) return _desktopArea;
            _desktopArea = new NotificationArea();
            _desktopWindow = new Window
            {
                Content = _desktopArea, WindowStyle = WindowStyle.None, AllowsTransparency = true, Background = Brushes.Transparent,
                Topmost = true, ShowInTaskbar = false, ShowActivated = false, SizeToContent = SizeToContent.WidthAndHeight
            };
            _desktopWindow.SizeChanged += (_, __) =>
            {
                _desktopWindow.Left = SystemParameters.WorkArea.Right - _desktopWindow.ActualWidth;
                _desktopWindow.Top = SystemParameters.WorkArea.Bottom - _desktopWindow.ActualHeight;
            };
            return _desktopArea;
        }
    }
}
