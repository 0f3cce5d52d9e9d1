/*
 * Spot account settings: the inherited key and secret, plus the exchange's own account id, kept as
 * a string.
 */
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using System;

namespace Ixvanix.Exchange.Huobi
{
    [Serializable]
    [Group("Spot")]
    public class Account : KeySecretAuthExchangeBase
    {
        public string HuobiAccountId { get; set; }
    }
}
