using ActorSharp2;
using Ixvanix.Common.SDK.MarketData;
using Ixvanix.Common.SDK.Price;
using Ixvanix.Exchange.Binance.APIs;
using Ixvanix.Exchange.Binance.Common;
using Binance.Net.Objects.Models.Futures.Socket;
using CryptoExchange.Net.Sockets;

namespace Ixvanix.Exchange.BinanceFutures.APIs;

public class MarketDataApi : Binance.APIs.MarketDataApi
{
    public MarketDataApi(Ixvanix.Models.Models.Exchanges.ExchangeBase account) : base(account)
    {
    }

    protected override string Endpoint => "https://fapi.binance.com";
    protected override string SocketEndpoint => "wss://fstream.binance.com";
}
