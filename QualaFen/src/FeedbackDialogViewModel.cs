using System;
using System.Windows.Input;
using Ixvanix.App.Misc;
using Ixvanix.Common.Localization;
using Ixvanix.Requests.Models.UserFeedback;
using MediatR;
using Microsoft.Extensions.Logging;
using EvtaRia.Controls;
using EvtaRia.Misc;
using EvtaRia.ViewModels;
using QualaFen.Views;

/// <summary>
/// Feedback: a message and three star ratings (0 = not rated), sent as SendUserFeedbackCommand.
/// </summary>
internal sealed class FeedbackDialogViewModel : DialogViewModel<FeedbackDialogView>
{
    private string message;

    public IMediator Mediator { get; set; }
    public ILogger<FeedbackDialogViewModel> Logger { get; set; }

    public override string Title => Loc.Get("Feedback.Title");
    public override object Icon => FlatIcon.Get("FeedbackOutlineIcon");

    public string Message { get => message; set { message = value; RaisePropertyChanged(); } }
    public int RatingDesign { get; set; }
    public int RatingPerformance { get; set; }
    public int RatingFunctionality { get; set; }

    protected override ICommand EscCommand => CloseCommand;

    /// <summary>
    /// A new command is created on each read. Sending needs non-blank text or any rating above
    /// zero. For example, ratings 0, 0, 3 with an empty message still allow sending.
    /// </summary>
    public ICommand SendCommand => new DelegateCommand(Send,
        () => !string.IsNullOrWhiteSpace(Message) || RatingDesign + RatingPerformance + RatingFunctionality > 0);

    private async void Send()
    {
        try
        {
            await Mediator.Send(new SendUserFeedbackCommand
            {
                Message = Message,
                RatingDesign = Rating(RatingDesign),
                RatingPerformance = Rating(RatingPerformance),
                RatingFunctionality = Rating(RatingFunctionality)
            });
            await Dialog.DialogOverlay.ShowDialog(Messages.Information(Loc.Get("Feedback.Sent")));
            await CloseDialog(true);
        }
        catch (Exception ex)
        {
            // On failure the dialog stays open so the user can retry. The error is shown before it
            // is logged.
            await Dialog.DialogOverlay.ShowDialog(DialogsUtil.ErrorV2(ex, "Feedback"));
            // Logger may be unset, in which case logging is skipped.
            Logger?.LogError(ex, "Feedback send");
        }
    }

    /// <summary>
    /// Stars of zero or less are sent as null, meaning not rated; for example, 4 stays 4 and 0
    /// becomes null.
    /// </summary>
    private static int? Rating(int stars) => stars > 0 ? stars : (int?)null;
}
