using Ixvanix.Common.SDK;

[assembly: ExchangeName("BinanceFutures", DisplayName = "Binance Futures")]
