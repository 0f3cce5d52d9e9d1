/*
 * Sends price alerts to each webhook entry enabled in the settings. The alert trigger, or a sample
 * for a test, is turned into a string payload and sent to every entry in turn. GET entries receive
 * it as a query string, and POST and PUT entries as a JSON body. A failing entry is logged and
 * skipped, so the remaining entries still run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Models.Models.Services;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Alerts;
using Microsoft.Extensions.Logging;
using Ixvanix.Common;
using RalroRel;
using Newtonsoft.Json;

namespace Ixvanix.Services.Notifications.Services.Implementation
{
    /// <summary>
    /// Webhook service implementation
    /// </summary>
    public class WebhookService : BaseNotificationService, IWebhookService
    {
        public WebhookService(ILogger<EmailService> logger, ITriggerService triggerService, ISettingService settingService) : base(
            logger, triggerService, settingService)
        {
        }

        /// <summary>
        /// Unlike alert handling, this ignores the global Enabled flag; it throws only when no
        /// entry is individually enabled.
        /// </summary>
        public async Task SendTestNotification()
        {
            var entries = GetEnabledWebhooks();
            if (!entries.Any())
                throw new Exception("No API endpoints configured");

            await Handle(entries, AlertTriggerInfo.Sample().ToPayload());
        }

        public async Task Handle(AlertPriceReached notification)
        {
            var settings = SettingService.GetSettings<SettingsWebhooks>();
            // Global switch: when it is off, no entry is called, even one that is enabled on its
            // own.
            if (!settings.Enabled)
                return;

            var entries = GetEnabledWebhooks();
            if (!entries.Any())
                return;

            await Handle(entries, notification.Trigger.ToPayload());
        }

        private List<WebhookEntry> GetEnabledWebhooks()
        {
            // Filters on each entry's own Enabled flag; the result is a new list, which is empty
            // when no entry is enabled.
            return SettingService.GetSettings<SettingsWebhooks>().Webhooks
                .Where(x => x.Enabled).ToList();
        }

        private async Task Handle(List<WebhookEntry> entries, Dictionary<string, string> payload)
        {
            foreach (var entry in entries)
            {
                try
                {
                    // Entries are awaited one after another, so a slow endpoint delays the ones
                    // after it.
                    await Handle(entry, payload);
                }
                catch (Exception ex)
                {
                    // Swallowed so one failing endpoint does not stop delivery to the rest; for
                    // the same reason the test send does not throw on endpoint errors.
                    Logger.LogError(ex, "Failed to notify API end-point");
                }
            }
        }

        private async Task Handle(WebhookEntry entry, Dictionary<string, string> payload)
        {
            // Method matching is exact and case-sensitive; a value other than GET, POST or PUT
            // sends nothing.
            if (entry.Method == "GET")
            {
                // Keys and values are URL encoded before being joined.
                var parameters = string.Join("&", payload.Select(x => $"{Uri.EscapeDataString(x.Key)}={Uri.EscapeDataString(x.Value ?? string.Empty)}"));
                var url = entry.Url.Contains('?') ? (entry.Url + "&" + parameters) : (entry.Url + "?" + parameters);
                await new HttpClient(url, entry.Method).GetResponseAsync(true);
            }

            if (entry.Method == "POST" || entry.Method == "PUT")
            {
                var body = JsonConvert.SerializeObject(payload);
                // The payload serializes as one flat JSON object that maps string keys to string
                // values.
                await new HttpClient(entry.Url, entry.Method, body, "").GetResponseAsync(true);
            }
        }
    }
}
