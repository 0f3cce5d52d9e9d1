using Ixvanix.Common.SDK;

[assembly: ExchangeName("Okex", DisplayName = "OKX")]
