/*
 * Bybit account type fixed to futures trading, reusing everything else from the shared Bybit
 * account.
 */
using System;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Enums;

namespace Ixvanix.Exchange.BybitFutures
{
    [Serializable, AddDisabled, Group("Futures"), Note("Bot Trading Only")]
    public class Account : Bybit.Account
    {
        public Account()
        {
        }

        public override TradingMode TradingMode { get => TradingMode.Futures; }
    }
}
