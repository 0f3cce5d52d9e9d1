using System;

namespace Ixvanix.Models.Constants
{
    public static class Constants
    {
        public static class Endpoints
        {
            /// <summary>
            /// Huobi market-data websocket; QUALAFEN_ENDPOINT_HUOBI_WS points it elsewhere.
            /// </summary>
            public static string HuobiWSS => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_HUOBI_WS") ?? "wss://api.huobi.pro/ws";
        }
    }
}
