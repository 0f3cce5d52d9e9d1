namespace QualaFen.Views
{
    /// <summary>The screener: filters over the market list, the quick charts beside it (filterOverlay).</summary>
    internal sealed partial class ScreenerDialogView
    {
        internal ScreenerDialogView(ScreenerDialogViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
