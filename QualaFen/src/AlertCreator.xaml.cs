/*
 * Collects a target price for a crossing alert. IAlertProvider callers check HasPendingAlerts,
 * then call GetAlert to build the alert from the entered text.
 */
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models.Alerts;
using EvtaRia.ViewModels;

internal sealed class AlertCreatorViewModel : DialogViewModel<QualaFen.Views.CrossingAlertDialog>, IAlertProvider
{
    private readonly CreateAlertDialogViewModel _dialog;

    private string _price;

    public AlertCreatorViewModel(CreateAlertDialogViewModel dialog)
    {
        _dialog = dialog;
    }

    public string Price
    {
        get
        {
            return _price;
        }
        set
        {
            _price = value;
        }
    }

    /// <summary>
    /// The watermark is rebuilt on each read, using the quote symbol of the dialog's market.
    /// </summary>
    public string PriceWatermark => Ixvanix.Common.Localization.Loc.Get("Alerts.Creator.PriceWatermark", _dialog.Market.Model.QuoteSymbol);

    /// <summary>
    /// Any non-empty text counts as pending, even text that decimal.Parse will later reject.
    /// </summary>
    public bool HasPendingAlerts() => !string.IsNullOrEmpty(Price);

    /// <summary>
    /// The direction depends on where the target sits against the current price. Target 105 over
    /// current 100 gives Up; a target equal to or below the current price gives Down. Text that is
    /// not a decimal makes decimal.Parse throw.
    /// </summary>
    public Alert GetAlert(CreateAlertDialogViewModel dialog) => new CrossingAlert
    {
        TargetPrice = decimal.Parse(Price),
        AlertDirection = decimal.Parse(Price) > dialog.CurrentPrice ? AlertDirection.Up : AlertDirection.Down
    };
}
