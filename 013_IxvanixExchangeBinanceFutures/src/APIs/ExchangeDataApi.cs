using System;
using System.Threading.Tasks;
using Ixvanix.Common.SDK;
using Ixvanix.Common.SDK.Enums;
using Ixvanix.Common.SDK.MarketData;
using Ixvanix.Common.SDK.Price;
using Ixvanix.Common.SDK.Subscriptions;
using Ixvanix.Exchange.Binance.APIs;
using Ixvanix.Exchange.BinanceFutures.Misc;
using Ixvanix.Exchange.BinanceFutures.Models;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Enums;
using Binance.Net.Enums;
using Binance.Net.Objects.Models.Futures.Socket;
using Newtonsoft.Json;
using SubscriptionType = Ixvanix.Common.SDK.Subscriptions.SubscriptionType;

namespace Ixvanix.Exchange.BinanceFutures.APIs;

public class ExchangeDataApi : Binance.APIs.ExchangeDataApi
{
    public ExchangeDataApi(Ixvanix.Models.Models.Exchanges.ExchangeBase account)
        : base(account)
    {
    }

    protected override string Endpoint => "https://fapi.binance.com";
    protected override string SocketEndpoint => "wss://fstream.binance.com";
    
    protected override Task OpenWebSocketConnection()
    {
        throw new NotSupportedException();
    }
}
