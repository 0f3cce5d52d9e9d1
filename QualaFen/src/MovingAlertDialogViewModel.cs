/*
 * Holds the text of a moving alert's trigger step and builds the alert from it. Text counts as
 * pending as soon as it is non-empty.
 */
using Ixvanix.Common.Localization;
using Ixvanix.Models.Models.Alerts;
using EvtaRia.ViewModels;
using QualaFen.Views;

internal sealed class MovingAlertDialogViewModel : DialogViewModel<MovingAlertDialog>, IAlertProvider
{
    private readonly CreateAlertDialogViewModel createAlertViewModel;
    private string triggerEvery;

    public MovingAlertDialogViewModel(CreateAlertDialogViewModel createAlert)
    {
        createAlertViewModel = createAlert;
    }

    public string TriggerEvery
    {
        get => triggerEvery;
        set => triggerEvery = value;
    }

    public string TriggerEveryWatermark =>
        Loc.Get("Alerts.Creator.TriggerEveryWatermark", createAlertViewModel.Market.Model.QuoteSymbol);

    public bool HasPendingAlerts()
    {
        return !string.IsNullOrEmpty(TriggerEvery);
    }

    public Alert GetAlert(CreateAlertDialogViewModel createAlert)
    {
        return new MovingAlert()
        {
            TriggerEvery = decimal.Parse(TriggerEvery),
            AlertDirection = createAlert.GetAlertDirection()
        };
    }
}
