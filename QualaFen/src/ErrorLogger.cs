/*
 * Appends an error report to Log.txt in the logs directory. The report covers the exception and
 * each inner exception. A static lock serialises writes from threads in this process, and the
 * outer catch swallows any failure, so logging raises no exception to the caller.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

public static class ErrorLogger
{
    private static readonly object SyncRoot = new object();

    public static void LogError(string title, Exception exception)
    {
        try
        {
            var path = Path.Combine(AppDirectoriesConfigurationProvider.GetLogsDirectory(), "Log.txt");
            var entry = FormatEntry(title, exception);

            lock (SyncRoot)
            {
                // An IOException, such as a file held open by another process, is retried 50 ms
                // apart for up to five attempts. The fifth failure escapes the filter and the
                // outer catch discards it.
                for (var attempt = 1; ; attempt++)
                {
                    try
                    {
                        File.AppendAllText(path, entry);
                        return;
                    }
                    catch (IOException) when (attempt < 5)
                    {
                        Thread.Sleep(50);
                    }
                }
            }
        }
        catch
        {
        }
    }

    private static string FormatEntry(string title, Exception exception)
    {
        using (var writer = new StringWriter(CultureInfo.InvariantCulture))
        {
            writer.WriteLine(title + "-----------------------------------------------------------------------");
            writer.WriteLine("Date : " + DateTime.Now.ToString(CultureInfo.InvariantCulture));
            writer.WriteLine();

            // Walks the chain from the outermost to the innermost exception, writing the type,
            // message and stack trace of each.
            for (; exception != null; exception = exception.InnerException)
            {
                writer.WriteLine(exception.GetType().FullName);
                writer.WriteLine("Message : " + exception.Message);
                writer.WriteLine("StackTrace : " + exception.StackTrace);
            }

            return writer.ToString();
        }
    }
}
