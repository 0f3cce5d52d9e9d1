using Ixvanix.Common.SDK;

[assembly: ExchangeName("Kraken")]
