using System.Windows.Controls;

/// <summary>Base of the tab views that stand in a tab's place (TradingChartOnlyTabView).</summary>
public class PlaceholderControl : UserControl
{
}
