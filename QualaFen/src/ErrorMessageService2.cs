/*
 * Turns an exception into a message for the user, and forwards log notes to the
 * INotificationSender in ErrorReportService, which must be assigned before SendLatestLog runs.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Ixvanix.Common.Exceptions;
using EvtaRia.Misc;

public sealed class ErrorMessageService2 : IErrorMessageService
{
    private INotificationSender errorReportService;

    public ErrorMessageService2() {}

    public INotificationSender ErrorReportService
    {
        get { return errorReportService; }
        set { errorReportService = value; }
    }

    public async Task SendLatestLog(string message)
    {
        await ErrorReportService.SendNoteAsync(message);
    }

    public string GetFriendlyText(Exception e)
    {
        var ex = e as AggregateException;
        if (ex != null)
        {
            // Uses only the first inner exception's message, without unwrapping it further; an
            // empty list gives null.
            return ex.InnerExceptions.FirstOrDefault()?.Message;
        }

        if (e is UiException || e is FriendlyException)
        {
            return e.Message;
        }

        string content = null;

        if (e is WebException webException)
        {
            // A WebException without a "Content" entry yields null rather than its own message.
            if (webException.Data?.Contains("Content") != true)
            {
                return null;
            }

            content = webException.Data["Content"].ToString();
        }

        // Empty content, or any other exception type, falls through to e.Message.
        if (!string.IsNullOrEmpty(content))
        {
            return content;
        }

        return e.Message;
    }
}
