using Ixvanix.Common.SDK;

[assembly: ExchangeName("KuCoin")]
