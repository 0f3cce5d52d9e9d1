/*
 * Lets callers check for pending alerts and get an Alert for a create-alert dialog view model.
 */
using Ixvanix.Models.Models.Alerts;

internal interface IAlertProvider
{
    bool HasPendingAlerts();
    Alert GetAlert(CreateAlertDialogViewModel dialogViewModel);
}
