using Ixvanix.Common.SDK;

[assembly: ExchangeName("Bybit")]
