using System.Threading.Tasks;

public interface INotificationSender
{
    /// <summary>
    /// includeLog attaches the latest log file to the report.
    /// </summary>
    Task SendReportAsync(string text, bool includeLog, string email);
    Task SendNoteAsync(string note);
}
