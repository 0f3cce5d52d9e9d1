/*
 * Turns raw websocket text into candle updates. Handle passes any message containing "candle" to
 * OnCandleUpdate and returns null for all other messages.
 */
using Ixvanix.Common.Helpers;
using Ixvanix.Exchange.Okex.Models.WebSocket;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications.WebSocket;
using System.Collections.Generic;

namespace Ixvanix.Exchange.Okex.Misc;

public static class WebSocketMessageHandler
{
    //Public
    public static object? Handle(string message, Dictionary<string, object> data, WebsocketOptions options)
    {
        if (message.Contains("candle"))
        {
            return OnCandleUpdate(message);
        }
        
        return null;
    }

    
    //Private
    private static CandlesWebsocketUpdate OnCandleUpdate(string message)
    {
        var response = Utils.ParseJsonObject<KlineUpdate>(message);
        // Messages with missing or empty Data yield null. Otherwise only the first row is used.
        if (response.Data == null || response.Data.Count == 0)
        {
            return null;
        }

        // The channel candle1H on BTC-USDT gives resolution 1H and symbol BTCUSDT. TimeStamp stays
        // in milliseconds, unlike in GetBars, which divides by 1000.
        return new CandlesWebsocketUpdate
        {
            MarketSymbol = response.Arg.InstId.Replace("-", string.Empty),
            OriginalResolution = response.Arg.Channel.Replace("candle", string.Empty),
            TimeStamp = long.Parse(response.Data[0][0]),
            Open = decimal.Parse(response.Data[0][1]),
            High = decimal.Parse(response.Data[0][2]),
            Low = decimal.Parse(response.Data[0][3]),
            Close = decimal.Parse(response.Data[0][4]),
            Volume = decimal.Parse(response.Data[0][7]),
        };
    }
}
