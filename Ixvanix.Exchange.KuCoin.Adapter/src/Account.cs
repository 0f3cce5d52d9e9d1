/*
 * Holds the exchange account's key-and-secret credentials from the base class plus a passphrase,
 * serialized as "Passphrase".
 */
using System;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using Newtonsoft.Json;

namespace Ixvanix.Exchange.KuCoin
{
    [Serializable]
    [Group("Spot")]
    public class Account : KeySecretAuthExchangeBase
    {
        [JsonProperty("Passphrase")] public string Passphrase { get; set; }
    }
}
