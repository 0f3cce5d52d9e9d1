using Ixvanix.Common.SDK;

[assembly: ExchangeName("Huobi")]
