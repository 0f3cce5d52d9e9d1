/*
 * Account type for the futures adapter: it inherits all settings from the shared account and only
 * fixes its trading mode to bot trading.
 */
using System;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.BinanceFutures.Models;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Enums;
using Autofac;

namespace Ixvanix.Exchange.BinanceFutures;

[Serializable]
[Common.SDK.Group("Futures")]
[Common.SDK.Note("Bot Trading Only")]
[Common.SDK.AddDisabled]
public class Account : Binance.Account
{
    public Account() : base()
    {
    }

    public override TradingMode TradingMode => TradingMode.Bot;
}
