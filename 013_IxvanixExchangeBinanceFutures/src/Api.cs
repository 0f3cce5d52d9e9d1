namespace Ixvanix.Exchange.BinanceFutures;

public class Api:Binance.APIs.MarketDataApi
{
    public Api(Ixvanix.Models.Models.Exchanges.ExchangeBase account) : base(account)
    {
    }
    
    protected override string SocketEndpoint => "wss://fstream.binance.com";
}
