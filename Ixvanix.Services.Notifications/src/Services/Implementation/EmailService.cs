/*
 * Sends price-alert e-mails to the recipients whose configured trigger list names the alert's
 * trigger. Handle returns early when e-mail is disabled or nobody matches, renders the HTML
 * template once and sends it to each matching recipient in turn. A send failure is logged and
 * rethrown, which stops the remaining recipients. SendTestNotification skips the Enabled check,
 * sends sample alert data to the first matching recipient only and returns that recipient's
 * address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models.Services;
using Ixvanix.Models.Settings;
using Ixvanix.Requests.Notifications.Alerts;
using Microsoft.Extensions.Logging;
using Ixvanix.Common.Helpers;

namespace Ixvanix.Services.Notifications.Services.Implementation
{
    public class EmailService : BaseNotificationService, IEmailService
    {
        public EmailService(ILogger<EmailService> logger, ITriggerService triggerService, ISettingService settingService)
            : base(logger, triggerService, settingService)
        {
        }

        public async Task<string> SendTestNotification()
        {
            // The test goes to the first recipient that receives alert e-mails.
            var recipient = GetRecipients(GetAlertTriggerName(new AlertPriceReached()))
                .FirstOrDefault();
            // A test cannot run without at least one recipient subscribed to the alert trigger, so
            // this case is reported to the caller as an exception.
            if (recipient == null)
                throw new Exception("Unable to send test email - No recipient of that type configured");

            await SendEmailNotification(AlertTriggerInfo.Sample(), new List<EmailRecipientEntry>(1) { recipient });

            return recipient.Email;
        }

        public async Task Handle(AlertPriceReached notification)
        {
            if (!SettingService.GetSettings<SettingsEmail>().Enabled)
                return;

            // Settings are read again on each alert, so recipient changes apply without a restart.
            var recipients = GetRecipients(GetAlertTriggerName(notification));

            if (!recipients.Any())
                return;

            await SendEmailNotification(notification.Trigger, recipients);
        }

        private async Task SendEmailNotification(AlertTriggerInfo alertTriggerInfo, List<EmailRecipientEntry> recipients)
        {
            // The template and sentence are built once and reused for every recipient.
            var emailContent = LoadTemplate(nameof(EmailType.TriggeredAlertHtml), BuildAlertVars(alertTriggerInfo));
            var emailContentSentence = BuildAlertSentence(alertTriggerInfo);

            // Sends are awaited one after another, so an exception on one recipient skips all
            // later ones.
            foreach (var recipient in recipients)
            {
                await SendEmail(nameof(EmailType.TriggeredAlert), emailContent, recipient.Email, string.Empty, emailContentSentence);
            }
        }

        private List<EmailRecipientEntry> GetRecipients(string? trigger)
        {
            // Entries whose AlertTriggers is null are excluded by the == true test, and matching
            // ignores case, so "Price" matches "price".
            return SettingService.GetSettings<SettingsEmail>()
                .Recipients
                .Where(x => x.AlertTriggers
                    ?.Contains(trigger, StringComparer.OrdinalIgnoreCase) == true)
                .ToList();
        }

        private async Task SendEmail(string id, string emailContent, string recipientEmailAddress, string subject, string content)
        {
            try
            {
                // The send call is synchronous, so it runs on the thread pool to avoid blocking
                // the caller. The HTML template is the body; id and the plain sentence go unused.
                await Task.Run(() => EmailHelper.SendEmail(emailContent, subject, recipientEmailAddress, SettingService.GetSettings<SettingsEmail>()));
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "Failed to send email");

                // The bare throw keeps the original stack trace for the caller after logging.
                throw;
            }
        }
    }
}
