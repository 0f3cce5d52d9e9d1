/*
 * Last-resort handler for fatal exceptions. It logs the exception, builds a readable report and
 * shows it in a CrashReportWindow, or in a message box if that window can't be shown. Each step
 * swallows its own errors, so Report itself does not throw. A static flag catches re-entry: an
 * exception reported while another report is in progress, such as one raised from the dialog, is
 * only logged.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Ixvanix.Common.Misc;
using Ixvanix.Common.Implementation;

public static class CrashReporter
{
    static bool _handling;

    public static void Report(Exception ex, string source)
    {
        try
        {
            if (_handling)
            {
                LogFatal(source, ex);
                return;
            }

            _handling = true;

            LogFatal(source, ex);

            string message = BuildMessage(ex, source);

            if (!TryShowFatalDialog(message))
            {
                ShowFallbackMessageBox(message);
            }
        }
        catch
        {
        }
        finally
        {
            // Clearing the flag in finally means a later crash gets a dialog again, even if this
            // one failed.
            _handling = false;
        }
    }

    static void LogFatal(string source, Exception exception)
    {
        try
        {
            ErrorLogger.LogError(source, exception);
        }
        catch
        {
        }
    }

    static bool TryShowFatalDialog(string message)
    {
        try
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                // Without a current Application or dispatcher, the message box is used.
                return false;
            }

            // On the UI thread the window is shown directly; from any other thread Invoke blocks
            // the caller until the modal window closes.
            if (dispatcher.CheckAccess())
            {
                new CrashReportWindow(message).ShowDialog();
            }
            else
            {
                dispatcher.Invoke((Func<bool?>)(() => new CrashReportWindow(message).ShowDialog()));
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    static void ShowFallbackMessageBox(string message)
    {
        try
        {
            MessageBox.Show(
                $"{message}",
                "QualaFen ran into a problem",
                MessageBoxButton.OK,
                MessageBoxImage.Error
            );
        }
        catch
        {
        }
    }

    static string BuildMessage(Exception ex, string source)
    {
        var sb = new StringBuilder();
        sb.AppendLine("QualaFen ran into a problem and needs to close.");
        sb.AppendLine();
        sb.Append("Source: ").AppendLine(source);

        try
        {
            // The version line is optional, and errors reading it are ignored so the report still
            // builds.
            if (AppInfoProvider.Instance != null)
            {
                sb.Append("Version: ")
                  .Append(AppInfoProvider.Instance.Version)
                  .AppendLine(Environment.Is64BitProcess ? " (64-bit)" : " (32-bit)");
            }
        }
        catch
        {
        }

        sb.AppendLine();
        Exception e = ex;
        // Walks the InnerException chain, writing one block per exception from the outermost to
        // the innermost.
        while (e != null)
        {
            sb.AppendLine(e.GetType().FullName);
            sb.Append("Message: ").AppendLine(e.Message);
            sb.Append("StackTrace: ").AppendLine(e.StackTrace);
            sb.AppendLine();
            e = e.InnerException;
        }

        return sb.ToString();
    }
}
