/*
 * View whose XAML binds to the trading dialog view model passed to its constructor.
 */
namespace QualaFen.Views
{
    /// <summary>
    /// Interaction logic for TradingChartOnlyTabView.xaml
    /// </summary>
    internal sealed partial class TradingChartOnlyTabView : PlaceholderControl
    {
        internal TradingChartOnlyTabView(TradingViewDialogViewModel parent)
        {
            // Set before InitializeComponent, so bindings see the view model as soon as the XAML
            // loads.
            DataContext = parent;
            InitializeComponent();
        }
    }
}
