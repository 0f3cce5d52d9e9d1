/*
 * Defines the stock dialogs on top of DialogViewModel: a title frame around another dialog, a
 * MessageBox-like prompt, a busy indicator and an error message, plus DialogsUtil shortcuts that
 * build them. Each dialog names its view type through DialogControl, and the prompt, error and
 * frame route Esc to a close command. TitledDialogViewModel links its close to the inner dialog's
 * CloseRequested, so the two close as one.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using EvtaRia.Misc;
using EvtaRia.Views;

namespace EvtaRia.ViewModels
{
    /// <summary>Frames another dialog with its title (and a close button when displayClosing); closing either closes both.</summary>
    public class TitledDialogViewModel : DialogViewModel
    {
        public TitledDialogViewModel(DialogViewModel inner, bool displayClosing = false)
        {
            Inner = inner;
            DisplayClosing = displayClosing;
            // When the inner dialog actually closes, the frame closes with the inner DialogResult.
            // Setting the flag first lets the frame's OnClosing pass instead of cancelling again.
            inner.CloseRequested += (_, __) =>
            {
                _innerClosed = true;
                _ = CloseDialog(inner.DialogResult);
            };
        }

        private bool _innerClosed;

        public DialogViewModel Inner { get; }
        public bool DisplayClosing { get; }
        public override string Title => Inner.Title;
        public override object Icon => Inner.Icon;
        public override Type DialogControl => typeof(TitledDialogView);
        protected override ICommand EscCommand => Inner.CloseCommand;

        /// <summary>Closing the frame closes the inner dialog first (which may refuse); its close then closes the frame.</summary>
        protected override async Task OnClosing(CancelEventArgs e)
        {
            // Trace: the frame's own close is cancelled and Inner.CloseDialog runs. If the inner
            // OnClosing allows it, CloseRequested sets _innerClosed and calls CloseDialog again,
            // which now completes. If the inner dialog refuses, both stay open.
            if (_innerClosed) return;
            e.Cancel = true;
            await Inner.CloseDialog(false);
        }
    }

    /// <summary>A message with MessageBox-style buttons; Result is the button pressed (None when closed otherwise).</summary>
    public class TextMessageDialogViewModel : DialogViewModel
    {
        public TextMessageDialogViewModel(string text, MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None)
        {
            Text = text;
            Buttons = buttons;
            Image = image;
        }

        public string Text { get; }
        public MessageBoxButton Buttons { get; }
        public MessageBoxImage Image { get; }
        /// <summary>
        /// Stays None when the dialog is closed by Esc or CloseCommand, because only AnswerCommand
        /// sets it.
        /// </summary>
        public MessageBoxResult Result { get; private set; } = MessageBoxResult.None;
        public override Type DialogControl => typeof(TextMessageDialogView);
        protected override ICommand EscCommand => CloseCommand;

        public ICommand AnswerCommand => new DelegateCommand<MessageBoxResult>(result =>
        {
            Result = result;
            // OK and Yes close with DialogResult true; No and Cancel close with false. For
            // example, a YesNoCancel prompt answered No gives Result No and DialogResult false.
            _ = CloseDialog(result == MessageBoxResult.OK || result == MessageBoxResult.Yes);
        });
    }

    /// <summary>A busy indicator with an optional message; the code that shows it closes it.</summary>
    public class BusyDialogViewModel : DialogViewModel
    {
        public BusyDialogViewModel(string message = null) => Message = message;

        public string Message { get; }
        public override Type DialogControl => typeof(BusyDialogView);
    }

    /// <summary>Shows an error: the service's friendly text, else the exception's message; it can send the latest log.</summary>
    public class ErrorMessageDialogViewModel : DialogViewModel
    {
        public static IErrorMessageService ErrorMessageService { get; set; }

        public ErrorMessageDialogViewModel(Exception exception, string source = null)
        {
            Exception = exception;
            Source = source;
            // The service's text wins when it is non-null; otherwise the exception's message is
            // used, and null when the exception itself is null.
            Text = ErrorMessageService?.GetFriendlyText(exception) ?? exception?.Message;
        }

        public Exception Exception { get; }
        public string Source { get; }
        public string Text { get; }
        public override Type DialogControl => typeof(ErrorMessageDialogView);
        protected override ICommand EscCommand => CloseCommand;

        /// <summary>
        /// The command is disabled while no service is set. With a service, it sends the log with
        /// "Source: Text" (or just Text when Source is null), then closes with true.
        /// </summary>
        public ICommand SendLogCommand => new DelegateCommand(async () =>
        {
            if (ErrorMessageService != null)
                await ErrorMessageService.SendLatestLog(Source == null ? Text : Source + ": " + Text);
            await CloseDialog(true);
        }, () => ErrorMessageService != null);
    }

    public static class DialogsUtil
    {
        public static DialogViewModel ErrorV2(Exception exception, string source = null) => new ErrorMessageDialogViewModel(exception, source);

        public static TextMessageDialogViewModel Information(string text) =>
            new TextMessageDialogViewModel(text, MessageBoxButton.OK, MessageBoxImage.Information);

        public static TitledDialogViewModel AsTitleDialog(this DialogViewModel dialog, bool displayClosing = false) =>
            new TitledDialogViewModel(dialog, displayClosing);
    }
}
