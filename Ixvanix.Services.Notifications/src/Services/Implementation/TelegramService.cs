/*
 * Sends price alerts as Telegram bot messages. A reached alert, or a sample trigger for a test, is
 * rendered through the "telegram" template and sent as one GET request to the bot sendMessage
 * endpoint. Settings are fetched from the setting service at each step rather than held in a
 * field, so a change applies to the next message. Alert sends skip quietly when the channel is
 * unconfigured, while the test send throws.
 */
using System;
using System.Threading.Tasks;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Alerts;
using Ixvanix.Models.Models.Services;
using Ixvanix.Services.Notifications.Services;
using Microsoft.Extensions.Logging;
using Ixvanix.Common;
using RalroRel;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Ixvanix.Services.Notifications.Services.Implementation
{
    /// <summary>
    /// Telegram service implementation
    /// </summary>
    public class TelegramService : BaseNotificationService, ITelegramService
    {
        public TelegramService(ILogger<TelegramService> logger, ITriggerService triggerService, ISettingService settingService) : base(
            logger, triggerService, settingService)
        {
        }

        /// <summary>
        /// Checks only the API key and chat target, not the Enabled flag, so a test can be sent
        /// while alerts are switched off; failures reach the caller as exceptions.
        /// </summary>
        public async Task SendTestNotification()
        {
            var settings = SettingService.GetSettings<SettingsTelegram>();
            if (string.IsNullOrEmpty(settings.ApiKey))
                throw new Exception("API key is not specified");

            if (string.IsNullOrEmpty(GetChatId(settings)))
                throw new Exception("User or ChatId is not specified");

            await Handle(AlertTriggerInfo.Sample());            
        }

        public async Task Handle(AlertPriceReached notification)
        {
            // Returns quietly when Telegram is disabled or lacks a key or chat target, so an
            // unconfigured channel does not fail alert dispatch.
            if (!IsConfigured(GetAlertTriggerName(notification)))
                return;

            await Handle(notification.Trigger);
        }

        private async Task Handle(AlertTriggerInfo triggerInfo)
        {
            var body = LoadTemplate("telegram", BuildAlertVars(triggerInfo));
            await SendMessage(body);
        }

        private bool IsConfigured(string message)
        {
            var settings = SettingService.GetSettings<SettingsTelegram>();
            if (!settings.Enabled) return false;
            if (string.IsNullOrEmpty(settings.ApiKey)) return false;
            if (string.IsNullOrEmpty(GetChatId(settings))) return false;
            return true;
        }

        private static string GetChatId(SettingsTelegram settings)
        {
            // Prefers ChatId and falls back to UserId; for example, an empty ChatId and a UserId
            // of "42" give "42". When both are empty the result is empty or null, and callers
            // treat that as unconfigured.
            return string.IsNullOrEmpty(settings.ChatId) ? settings.UserId : settings.ChatId;
        }

        private async Task SendMessage(string body)
        {
            try
            {
                var settings = SettingService.GetSettings<SettingsTelegram>();
                // Settings are read again here, so these checks repeat the caller's; a missing
                // value ends the send without an error.
                if (string.IsNullOrEmpty(settings.ApiKey)) return;

                var chatId = GetChatId(settings);
                if (string.IsNullOrEmpty(chatId)) return;

                // The environment variable replaces the default Telegram host. The message is
                // URL-encoded into the text query parameter, so the whole body travels in the URL.
                var url = (Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_TELEGRAM") ?? "https://api.telegram.org") + "/bot" + settings.ApiKey + "/sendMessage?chat_id=" + chatId + "&text=" + HttpUtility.UrlEncode(body);

                await new HttpClient(url, "GET").GetResponseAsync(true);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to notify user via telegram");
                // Rethrown after logging, so both the test send and alert callers see the failure.
                throw;
            }
        }
    }
}
