using System.IO;
using Autofac;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

public sealed partial class AppServicesRegistration
{
    /// <summary>
    /// Loggers write to a file per day in the logs folder (log-yyyyMMdd.txt), the newest of which an issue report
    /// carries.
    /// </summary>
    private static ILoggerFactory CreateLoggerFactory(IComponentContext context) =>
        LoggerFactory.Create(logging => logging.AddFile(Path.Combine(context.Resolve<IConfiguration>()["LogsDir"], "log-{Date}.txt")));

    /// <summary>
    /// The configuration holds the app's folders (DataDir, LogsDir, ImageTempDir, TempDir, InstallationDir).
    /// </summary>
    private static IConfigurationBuilder CreateConfigurationBuilder() => new ConfigurationBuilder().Add(new ConfigurationSource());
}
