/*
 * Supplies a fixed list of named mail server presets and looks one up by name. Host, Port and
 * EnableSsl are nullable so that a preset can leave a value unset, as the Custom entry leaves all
 * three.
 */
using System.Collections.Generic;

namespace Ixvanix.Models.Settings
{
    public class EmailProviderPreset
    {
        public string Name { get; set; }
        public string Host { get; set; }
        public int? Port { get; set; }
        public bool? EnableSsl { get; set; }
    }

    public static class EmailProviderPresets
    {
        public const string Gmail = "Gmail";
        public const string OutlookLive = "Outlook / Live";
        public const string Custom = "Custom";

        public static readonly IReadOnlyList<EmailProviderPreset> All = new List<EmailProviderPreset>
        {
            new EmailProviderPreset
            {
                Name = Gmail,
                Host = "smtp.gmail.com",
                Port = 587,
                EnableSsl = true
            },
            new EmailProviderPreset
            {
                Name = OutlookLive,
                Host = "smtp-mail.outlook.com",
                Port = 587,
                EnableSsl = true
            },
            new EmailProviderPreset
            {
                Name = Custom
            }
        };

        /// <summary>
        /// Scans All in list order with case-sensitive ordinal string equality and returns the
        /// first match. An unknown or null name yields null, because every listed preset has a
        /// non-null Name.
        /// </summary>
        public static EmailProviderPreset Resolve(string name)
        {
            foreach (var preset in All)
            {
                if (preset.Name == name) return preset;
            }
            return null;
        }
    }
}
