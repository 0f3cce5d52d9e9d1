using System;

namespace Ixvanix.Models.Models
{
    /// <summary>
    /// Describes an exchange plugin by its implementing Type, images, signup and API-key pages, and
    /// flags for required IP whitelisting and being disabled.
    /// </summary>
    public class ExchangePluginInfo
    {
        public ExchangePluginInfo(Type type)
        {
            Type = type;
        }

        /// <summary>
        /// Starts as "Default" until a caller sets it to something else.
        /// </summary>
        public string ProviderType { get; set; } = "Default";
        public Type Type { get; set; }
        public string Image { get; set; }
        public string SmallImage { get; set; }
        public string NewAccountRegistrationUrl { get; set; }
        public string HowToConnectTutorialUrl { get; set; }
        public string ApiKeyManagementPage { get; set; }
        public bool IsApiWhitelistingRequired { get; set; }
        public string Note { get; set; }
        public bool IsDisabled { get; set; }
        public string SignupText { get; set; }
    }
}
