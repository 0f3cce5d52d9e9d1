/*
 * Spot-group account type with key and secret credentials, which Api reads for request signing.
 */
using System;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Exchange.Poloniex
{
    [Serializable]
    [Group("Spot")]
    public class Account : KeySecretAuthExchangeBase
    {
    }
}
