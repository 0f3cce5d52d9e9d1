using Ixvanix.Common.SDK;

[assembly: ExchangeName("Poloniex")]
