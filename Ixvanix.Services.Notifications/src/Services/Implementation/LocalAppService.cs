/*
 * Launches locally configured programs when a price alert fires, passing the alert's fields as
 * command-line switches. Handle returns early when the feature is disabled or no programs are
 * listed. SendTestNotification skips the Enabled check, throws when none are listed and uses
 * sample alert data. Each program is started on its own: a missing file or a start failure is
 * logged and the loop moves on. Process.Start does not wait for the program, so both async methods
 * finish synchronously.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Models.Models.Services;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Alerts;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Services.Notifications.Services.Implementation
{
    public class LocalAppService : BaseNotificationService, ILocalAppService
    {
        public LocalAppService(ILogger<LocalAppService> logger, ITriggerService triggerService, ISettingService settingService)
            : base(logger, triggerService, settingService)
        {
        }

        public async Task SendTestNotification()
        {
            var applications = GetLocalApps();
            if (!applications.Any())
                throw new Exception("Unable to send test you don't have an applications configured");

            OpenApplications(applications, GetAlertPayload(AlertTriggerInfo.Sample()));

            await Task.CompletedTask;
        }

        public async Task Handle(AlertPriceReached notification)
        {
            if (!SettingService.GetSettings<SettingsLocalApps>().Enabled)
                return;

            var applications = GetLocalApps();

            if (!applications.Any())
                return;

            OpenApplications(applications, GetAlertPayload(notification.Trigger));

            await Task.CompletedTask;
        }

        /// <summary>
        /// Get alert payload
        /// </summary>
        private static Dictionary<string, string> GetAlertPayload(AlertTriggerInfo alertTriggerInfo)
        {
            // The payload always starts with a marker key whose value is its own name, so every
            // launch receives --AlertTriggerInfo="AlertTriggerInfo".
            var alertPayload = new Dictionary<string, string>
            {
                [nameof(AlertTriggerInfo)] = nameof(AlertTriggerInfo)
            };

            foreach (var pair in alertTriggerInfo.ToPayload())
            {
                // Double quotes are removed because each value is later wrapped in double quotes;
                // a key repeated by ToPayload overwrites the earlier one.
                alertPayload[pair.Key] = SafeString(pair.Value)!;
            }

            return alertPayload;
        }

        /// <summary>
        /// Open applications
        /// </summary>
        private void OpenApplications(List<LocalAppEntry> applications, Dictionary<string, string> payload)
        {
            // A failure is caught per program, so one bad entry does not stop the others.
            foreach (var application in applications)
            {
                try
                {
                    OpenApplication(application, payload);
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Failed to open application");
                }
            }
        }

        /// <summary>
        /// Open application
        /// </summary>
        private void OpenApplication(LocalAppEntry application, Dictionary<string, string> payload)
        {
            // The path must name an existing file; the exception goes to OpenApplications, which
            // logs it.
            if (!File.Exists(application.Path))
                throw new Exception("Application not found");

            var arguments = string.Empty;

            foreach (var pair in payload)
            {
                // For example, a pair Price/12.5 adds ` --Price="12.5" `; the surrounding spaces
                // are removed by Trim below.
                arguments += $" --{pair.Key}=\"{pair.Value}\" ";
            }

            // Extra arguments are appended as written, after all payload switches.
            if (!string.IsNullOrEmpty(application.AdditionalArguments))
                arguments += $" {application.AdditionalArguments}";

            // The working directory is the folder holding the executable, or empty when the path
            // has no parent.
            var processInfo = new ProcessStartInfo
            {
                FileName = application.Path,
                WorkingDirectory = System.IO.Directory.GetParent(application.Path)?.FullName ?? string.Empty,
                Arguments = arguments.Trim()
            };

            Process.Start(processInfo);
        }

        /// <summary>
        /// Get local apps
        /// </summary>
        private List<LocalAppEntry> GetLocalApps()
        {
            // Settings are read on every call and copied into a new list.
            return SettingService.GetSettings<SettingsLocalApps>()
                .LocalApps
                .ToList();
        }

        /// <summary>
        /// Sanitize string
        /// </summary>
        public static string? SafeString(string? val)
        {
            // Only double quotes are removed; a null input stays null.
            return val
                ?.Replace("\"", string.Empty);
        }
    }
}
