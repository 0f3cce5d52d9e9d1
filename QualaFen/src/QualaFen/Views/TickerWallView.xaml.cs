/*
 * Shows the ticker wall and switches its window into and out of borderless fullscreen. It saves
 * the window's style and state on entry and restores them on exit, and IsFullscreen on the view
 * model decides which way a toggle goes.
 */
using System.Windows;
using Ixvanix.Models.Settings;

namespace QualaFen.Views
{
    /// <summary>The ticker wall: the tiles (cursorHost) under a toolbar; fullscreen hides the window frame.</summary>
    internal sealed partial class TickerWallView
    {
        private readonly TickerWallViewModel _viewModel;
        private WindowState _stateBefore;
        private WindowStyle _styleBefore;

        internal TickerWallView(TickerWallViewModel viewModel)
        {
            _viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
            CountBox.ItemsSource = SettingsTickerWall.CoinCounts;
        }

        public void ToggleFullscreen()
        {
            if (_viewModel.IsFullscreen) ExitFullscreen();
            else EnterFullscreen();
        }

        public void ExitFullscreen()
        {
            var window = Window.GetWindow(this);
            // Returns early when not in fullscreen or when the view has no window.
            if (!_viewModel.IsFullscreen || window == null) return;
            window.WindowStyle = _styleBefore;
            window.WindowState = _stateBefore;
            _viewModel.IsFullscreen = false;
        }

        private void EnterFullscreen()
        {
            var window = Window.GetWindow(this);
            if (window == null) return;
            _styleBefore = window.WindowStyle;
            _stateBefore = window.WindowState;
            window.WindowStyle = WindowStyle.None;
            // Passing through Normal before Maximized makes an already maximized window maximize
            // again under the frameless style, so it fills the screen.
            window.WindowState = WindowState.Normal;
            window.WindowState = WindowState.Maximized;
            _viewModel.IsFullscreen = true;
            Focus();
        }
    }
}
