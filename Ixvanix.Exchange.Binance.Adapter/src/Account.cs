/*
 * Defines the spot account type, which adds only a signup link to key-and-secret authentication.
 */
using System;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;

namespace Ixvanix.Exchange.Binance
{
    [Serializable]
    [Group("Spot")]
    public class Account : KeySecretAuthExchangeBase
    {
        public virtual string SignupUrl => "https://accounts.binance.com/register";
    }
}
