using System;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models;

namespace Ixvanix.Exchange.Bybit
{
    /// <summary>
    /// Serializable so saved account settings can be restored; the futures plug-in derives from it.
    /// </summary>
    [Serializable]
    [Group("Spot")]
    public class Account : KeySecretAuthExchangeBase
    {
    }
}
