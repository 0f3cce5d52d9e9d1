using System;
using System.Windows.Input;
using Ixvanix.App.Misc;
using Ixvanix.Common.Localization;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

/// <summary>
/// "Report an error": the user describes the problem and may leave an e-mail address; the report
/// goes to support through the issue reporter, with the latest log when IncludeLog is set.
/// </summary>
internal sealed class BugReportDialogViewModel : DialogViewModel<ReportErrorDialog>
{
    private string description;

    public INotificationSender IssueReporter { get; set; }
    public ILogger<BugReportDialogViewModel> Logger { get; set; }

    public override string Title => Loc.Get("BugReport.Title");
    public override object Icon => FlatIcon.Get("BugIcon");

    public string Description { get => description; set { description = value; RaisePropertyChanged(); } }
    public string Email { get; set; }
    public bool IncludeLog { get; set; } = true;

    protected override ICommand EscCommand => CloseCommand;

    public ICommand SendCommand => new DelegateCommand(Send, () => !string.IsNullOrWhiteSpace(Description));

    private async void Send()
    {
        var busy = new BusyDialogViewModel();
        _ = Dialog.DialogOverlay.ShowDialog(busy, isModal: false);
        try
        {
            await IssueReporter.SendReportAsync(Description, IncludeLog, Email);
            await busy.Close();
            await Dialog.DialogOverlay.ShowDialog(Messages.Information(Loc.Get("BugReport.Sent")));
            await CloseDialog(true);
        }
        catch (Exception ex)
        {
            await busy.Close();
            await Dialog.DialogOverlay.ShowDialog(DialogsUtil.ErrorV2(ex, "BugReport"));
            Logger?.LogError(ex, "Bug report send");
        }
    }
}
