using Ixvanix.Common.SDK;

[assembly: ExchangeName("BybitFutures", DisplayName = "Bybit Futures")]
