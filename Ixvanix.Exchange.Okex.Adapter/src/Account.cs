using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using Newtonsoft.Json;
using System;

namespace Ixvanix.Exchange.Okex;

//Account
[Serializable]
[Group("Spot")]
public class Account : KeySecretAuthExchangeBase
{
    //Constructor
    public Account() { }


    //Property
    [JsonProperty(nameof(Passphrase))] public string Passphrase { get; set; }
}
