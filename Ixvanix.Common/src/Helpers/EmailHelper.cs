/*
 * Sends one HTML email over SMTP. Host and port come from a provider preset when the settings
 * leave them blank, and the port falls back to 587 when neither source gives one. The sender
 * defaults to the username when no sender address is set. It throws before building the message if
 * no host or sender can be found, and any SMTP failure from Send reaches the caller.
 */
using System;
using System.Net;
using System.Net.Mail;
using Ixvanix.Models.Settings;

namespace Ixvanix.Common.Helpers;

public static class EmailHelper
{
    public static void SendEmail(string content, string subject, string recipient, SettingsEmail settings)
    {
        var preset = EmailProviderPresets.Resolve(settings.Provider);
        var host = string.IsNullOrWhiteSpace(settings.Host) ? preset?.Host : settings.Host;
        // A port of zero or less counts as unset.
        var port = settings.Port > 0 ? settings.Port : (preset?.Port ?? 587);
        var enableSsl = settings.EnableSsl;
        var sender = !string.IsNullOrWhiteSpace(settings.SenderEmail) ? settings.SenderEmail : settings.Username;

        if (string.IsNullOrWhiteSpace(host))
        {
            throw new InvalidOperationException(
                "Ixvanix email settings: SMTP host is required. Set provider=smtp (or a known provider) and provide host/port.");
        }

        if (string.IsNullOrWhiteSpace(sender))
        {
            throw new InvalidOperationException(
                "Ixvanix email settings: sender_email is required when using SMTP relay credentials.");
        }

        var mail = new MailMessage();
        mail.To.Add(new MailAddress(recipient));
        mail.Subject = subject;
        mail.From = new MailAddress(sender, settings.SenderDisplayName);
        mail.Body = content;
        mail.IsBodyHtml = true;

        // Credentials are always taken from the settings, never from the process identity, and the
        // timeout is 10000 milliseconds.
        var smtpClient = new SmtpClient(host)
        {
            EnableSsl = enableSsl,
            Port = port,
            UseDefaultCredentials = false,
            Credentials = new NetworkCredential(settings.Username, settings.Password),
            Timeout = 10000
        };

        smtpClient.Send(mail);
    }
}
