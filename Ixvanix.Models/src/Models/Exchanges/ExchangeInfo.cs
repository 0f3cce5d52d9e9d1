/*
 * A serializable record of an exchange's name, its signup, tutorial, market and API-management
 * URLs, and whether IP whitelisting is required.
 */
using System;

namespace Ixvanix.Models.Models.Exchanges
{
    [Serializable]
    public class ExchangeInfo
    {
        public string Name { get; set; }
        public string SignupUrl { get; set; }
        public string HowToConnectTutorialUrl { get; set; }
        public string MarketUrlTemplate { get; set; }
        public string ApiManagementUrl { get; set; }
        public bool IpWhiteListingRequired { get; set; }
    }
}
