/*
 * Exchange account type for spot trading, authenticated by key and secret, with no members of its
 * own.
 */
using System;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Kraken.Models;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using RalroRel;
using Newtonsoft.Json.Linq;

namespace Ixvanix.Exchange.Kraken
{
    [Serializable]
    [Group("Spot")]
    public class Account : KeySecretAuthExchangeBase
    {
        public Account()
        {

        }
    }
}
