/*
 * Connects an abstract app view model to a TabbedWindow. Attach copies the title, icon and stored
 * bounds onto the window and subscribes to Loaded, Closing and Closed. Loaded creates the tray
 * icon and runs the subclass hook. Closing either hides the window to the tray, or saves its
 * bounds and runs the closing hook. Closed disposes the tray icon. Close sets a quit flag so
 * Closing stops diverting to the tray.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EvtaRia.Views;
using GalaSoft.MvvmLight;

namespace EvtaRia.ViewModels
{
    /// <summary>
    /// View model of a TabbedWindow: app name, icons, stored window bounds, tray behaviour and the
    /// window's life-cycle hooks. Attached when set as the window's DataContext.
    /// </summary>
    public abstract class TabbedWindowViewModel : ViewModelBase
    {
        private System.Windows.Forms.NotifyIcon _tray;
        /// <summary>
        /// Set only by Close; it makes the Closing handler skip the close-to-tray branch.
        /// </summary>
        private bool _quitting;

        public abstract string AppName { get; }
        public abstract BitmapFrame Icon { get; }
        public abstract ImageSource TrayIcon { get; }
        public abstract ContextMenu TrayContextMenu { get; }
        public abstract BitmapImage Logo { get; }
        public abstract double Width { get; set; }
        public abstract double Height { get; set; }
        public abstract double Top { get; set; }
        public abstract double Left { get; set; }
        public abstract bool IsMaximized { get; set; }
        public abstract bool CloseToTray { get; set; }
        public abstract IEnumerable MainMenuItems { get; set; }

        public TabbedWindow Window { get; private set; }
        public TabControl TabControl => Window?.TabControl;

        protected virtual void OnMainWindowLoaded(RoutedEventArgs e) { }
        protected virtual void OnMainWindowClosing(CancelEventArgs e) { }
        protected virtual void OnMainWindowClosed() { }
        protected virtual void OnLanguageChanged() { }

        public void ShowWindow()
        {
            if (Window == null) return;
            Window.Show();
            // A minimized window comes back maximized or normal according to the stored
            // IsMaximized.
            if (Window.WindowState == WindowState.Minimized) Window.WindowState = IsMaximized ? WindowState.Maximized : WindowState.Normal;
            Window.Activate();
        }

        /// <summary>Closes the window for good (not to the tray).</summary>
        public void Close()
        {
            _quitting = true;
            Window?.Close();
        }

        internal void Attach(TabbedWindow window)
        {
            // A second Attach is ignored, so the handlers are subscribed to only the first window.
            if (Window != null) return;
            Window = window;
            window.Title = AppName;
            window.Icon = Icon;
            window.Width = Width;
            window.Height = Height;
            window.Top = Top;
            window.Left = Left;
            window.Loaded += (_, e) =>
            {
                CreateTray();
                OnMainWindowLoaded(e);
            };
            window.Closing += (_, e) =>
            {
                // With CloseToTray on, any close not started by Close is cancelled and the window
                // hidden, so bounds are not saved and OnMainWindowClosing does not run.
                if (CloseToTray && !_quitting)
                {
                    e.Cancel = true;
                    window.Hide();
                    return;
                }
                // Bounds are stored only while the window is in the Normal state; closing
                // maximized or minimized leaves the stored values unchanged.
                if (window.WindowState == WindowState.Normal)
                {
                    Width = window.Width;
                    Height = window.Height;
                    Top = window.Top;
                    Left = window.Left;
                }
                OnMainWindowClosing(e);
            };
            window.Closed += (_, __) =>
            {
                _tray?.Dispose();
                OnMainWindowClosed();
            };
        }

        private void CreateTray()
        {
            // No tray icon is made unless TrayIcon is a BitmapSource; _tray then stays null and
            // the dispose in Closed is skipped.
            if (!(TrayIcon is BitmapSource image)) return;
            // The WPF image is re-encoded as PNG in memory so WinForms can read it as a
            // System.Drawing.Bitmap and turn it into an icon handle for NotifyIcon.
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using var stream = new MemoryStream();
            encoder.Save(stream);
            using var bitmap = new System.Drawing.Bitmap(stream);
            _tray = new System.Windows.Forms.NotifyIcon { Icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon()), Text = AppName, Visible = true };
            _tray.DoubleClick += (_, __) => ShowWindow();
            _tray.MouseUp += (_, e) =>
            {
                // Only a right-button release opens the WPF context menu, placed at the mouse
                // pointer; a double-click shows the window instead.
                if (e.Button != System.Windows.Forms.MouseButtons.Right || !(TrayContextMenu is ContextMenu menu)) return;
                menu.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
                menu.IsOpen = true;
            };
        }
    }
}
