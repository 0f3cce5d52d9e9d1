/*
 * Sends a support report as a JSON POST to the support service, optionally with the newest log
 * file attached as base64 text. SendNoteAsync wraps a note in square brackets and always asks for
 * the log, with no email. The log folder is DataDir/Logs when a configuration was passed in;
 * otherwise it comes from the application's default logs directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

public sealed class IssueReporter : INotificationSender
{
    public IssueReporter(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public IssueReporter()
    {
    }

    private readonly IConfiguration _configuration;

    public async Task SendNoteAsync(string note)
    {
        await SendReportAsync($"[{note}]", true, null);
    }

    public async Task SendReportAsync(string text, bool includeLog, string email)
    {
        var payload = new SupportMessage
        {
            Text = text,
            Email = email,
            Log = string.Empty
        };

        if (includeLog)
        {
            var log = LoadLog();
            // A missing folder (null) or an empty file leaves Log as the empty string set above.
            if (!string.IsNullOrEmpty(log))
                payload.Log = Convert.ToBase64String(Encoding.UTF8.GetBytes(log));
        }

        // QUALAFEN_ENDPOINT_SUPPORT points the reports at another support server.
        var http = new RalroRel.HttpClient((Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_SUPPORT") ?? "https://support.example") + "/service/reportIssue",
            "POST", Utilities.Serialize(payload), "application/json");

        await http.GetResponseAsync(true);
    }

    private string LoadLog()
    {
        var logFolder = _configuration != null
            ? Path.Combine(_configuration["DataDir"], "Logs")
            : AppDirectoriesConfigurationProvider.GetLogsDirectory();

        if (!Directory.Exists(logFolder))
            return null;

        // Picks the path that sorts last in descending string order, so log2.txt is chosen over
        // log1.txt; an empty folder gives an empty string.
        var file = Directory.EnumerateFiles(logFolder)
            .OrderByDescending(x => x)
            .FirstOrDefault();
        
        if(string.IsNullOrEmpty(file)) return string.Empty;

        // FileShare.ReadWrite lets the read succeed while a logger still has the file open for
        // writing.
        using var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        using var sr = new StreamReader(fs);

        return sr.ReadToEnd();
    }
}
