using Ixvanix.Common.SDK;

[assembly: ExchangeName("Binance")]
