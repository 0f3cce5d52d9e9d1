/*
 * Turns raw websocket text into update objects. Handle checks first for a ticker array, then for a
 * kline event, and returns null for anything else. Ticker arrays are read token by token with a
 * JSON reader that collects the fields of each object. A kline message is deserialized whole into
 * KlineUpdate and then converted field by field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Ixvanix.Common.Helpers;
using Ixvanix.Exchange.Binance.Models.WebSocket;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications.WebSocket;
using Newtonsoft.Json;

namespace Ixvanix.Exchange.Binance.Misc
{
    public static class WebSocketMessageHandler
    {
        public static object Handle(string message, Dictionary<string, object> data, WebsocketOptions options)
        {
            if (IsTickerStreamMessage(message))
            {
                return ParseTickerStreamMessage(message);
            }

            // The substring match needs this exact spacing, so "e": "kline" with a space after the
            // colon would not be recognised.
            if (message.Contains("\"e\":\"kline\""))
            {
                return ParseCandlesMessage(message);
            }

            return null;
        }

        static CandlesWebsocketUpdate ParseCandlesMessage(string message)
        {
            var update = message.ParseJsonObject<KlineUpdate>();

            return new CandlesWebsocketUpdate
            {
                MarketSymbol = update.Kline.s.ToUpper(),
                OriginalResolution = update.Kline.i,
                Open = decimal.Parse(update.Kline.o, CultureInfo.InvariantCulture),
                Close = decimal.Parse(update.Kline.c, CultureInfo.InvariantCulture),
                High = decimal.Parse(update.Kline.h, CultureInfo.InvariantCulture),
                Low = decimal.Parse(update.Kline.l, CultureInfo.InvariantCulture),
                Volume = decimal.Parse(update.Kline.v, CultureInfo.InvariantCulture),
                TimeStamp = update.Kline.t
            };
        }

        static bool IsTickerStreamMessage(string message)
        {
            // An empty array "[]" fails this check, so Handle returns null for it.
            if (message.Length <= 2 || message[0] != '[')
                return false;

            // Only the first 64 characters are searched for a "s" key, and Math.Min keeps that
            // count within a shorter message.
            return message.IndexOf("\"s\"", 0, Math.Min(message.Length, 64), StringComparison.Ordinal) >= 0;
        }

        static TickerStreamUpdate ParseTickerStreamMessage(string message)
        {
            var list = new List<StreamTicker>(128);

            using (var reader = new JsonTextReader(new StringReader(message)))
            {
                // Turning off date parsing keeps every string token as a plain string.
                reader.DateParseHandling = DateParseHandling.None;

                string propertyName = null;
                string symbol = null;
                string closePrice = null;
                string openPrice = null;
                string volume = null;
                long eventTime = 0;

                while (reader.Read())
                {
                    switch (reader.TokenType)
                    {
                        case JsonToken.StartObject:
                            // The fields are reset at each object start so that a ticker missing a
                            // field does not inherit the previous ticker's value.
                            symbol = null;
                            closePrice = null;
                            openPrice = null;
                            volume = null;
                            eventTime = 0;
                            break;

                        case JsonToken.PropertyName:
                            // The most recent property name decides which field the next string or
                            // integer value fills.
                            propertyName = (string)reader.Value;
                            break;

                        case JsonToken.String:
                            switch (propertyName)
                            {
                                case "s":
                                    symbol = (string)reader.Value;
                                    break;

                                case "c":
                                    closePrice = (string)reader.Value;
                                    break;

                                case "o":
                                    openPrice = (string)reader.Value;
                                    break;

                                case "q":
                                    volume = (string)reader.Value;
                                    break;
                            }
                            break;

                        case JsonToken.Integer:
                            // Event time is taken only from an integer token, so an "E" sent as a
                            // string leaves it at 0.
                            if (propertyName == "E")
                            {
                                eventTime = Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture);
                            }
                            break;

                        case JsonToken.EndObject:
                            // Only symbols ending in "USDT" with parseable close and open prices
                            // are kept, so "ABCUSDT" passes and "ABCXYZ" is dropped.
                            if (symbol != null &&
                                symbol.EndsWith("USDT", StringComparison.Ordinal) &&
                                TryParseDecimal(closePrice, out var close) &&
                                TryParseDecimal(openPrice, out var open))
                            {
                                // A missing or unparseable volume does not drop the ticker;
                                // QuoteVolume is then 0.
                                TryParseDecimal(volume, out var quoteVolume);

                                list.Add(new StreamTicker
                                {
                                    Symbol = symbol.ToUpperInvariant(),
                                    Last = close,
                                    Open = open,
                                    QuoteVolume = quoteVolume,
                                    Time = eventTime
                                });
                            }
                            break;
                    }
                }
            }

            return new TickerStreamUpdate(list);
        }

        static bool TryParseDecimal(string value, out decimal number)
        {
            // The out value starts at zero, so a null input returns false with 0.
            number = 0m;
            return value != null &&
                   decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
    }
}
