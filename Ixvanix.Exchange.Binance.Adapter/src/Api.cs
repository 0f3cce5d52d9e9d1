/*
 * Base class of the exchange API classes. It keeps the account as the concrete Account type and
 * reads the REST and websocket endpoints from environment variables, with built-in defaults. It
 * signs private requests and opens the websocket whose messages go to
 * WebSocketMessageHandler.Handle. SignRequest merges the POST body with the URL query and adds
 * timing fields. It signs that string with HMAC-SHA256 using the secret, then writes the signed
 * parameters back into the body or the URL.
 */
using System;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Binance.Models;
using Ixvanix.Exchange.Binance.Misc;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Misc;
using RalroRel;

namespace Ixvanix.Exchange.Binance
{
    public abstract class Api : ApiBase
    {
        readonly Account account;

        protected Api(ExchangeBase account) : base(account)
        {
            // The cast throws if any other ExchangeBase subtype is passed in.
            this.account = (Account)account;
        }

        /// <summary>
        /// Paths are appended directly to the endpoint, so an override needs the trailing slash.
        /// </summary>
        protected virtual string Endpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BINANCE") ?? "https://api.binance.com/api/v3/";
        protected virtual string SocketEndpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_BINANCE_WS") ?? "wss://stream.binance.com:9443/ws/";

        protected Account Account => account;

        public override void SignRequest(HttpClient client)
        {
            NameValueCollection qscoll;
            Uri uri = new Uri(client.Url);
            var body = client.Method == "POST" ? client.Content : string.Empty;

            // For GET requests, or a POST with no body, the parameters to sign come only from the
            // URL query.
            if (string.IsNullOrEmpty(body))
            {
                body = uri.Query.TrimStart('?');
            }
            else
            {
                if (!string.IsNullOrEmpty(uri.Query))
                    body = body + "&" + uri.Query.TrimStart('?');
            }

            qscoll = HttpUtility.ParseQueryString(body);

            // The timestamp and recvWindow are set before hashing, so the signature covers them;
            // "60000" is in milliseconds, matching the millisecond timestamp.
            long timestamp = DateUtils.GetTimestampInMiliseconds();
            qscoll["timestamp"] = timestamp.ToString();
            qscoll["recvWindow"] = "60000";

            var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(Account.Secret));

            // The hash is written as lowercase hex with no separators. The signature is added
            // after hashing, so it is never part of the signed string.
            string signature = BitConverter
                .ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(qscoll.ToString())))
                .Replace("-", string.Empty)
                .ToLower();

            qscoll["signature"] = signature;

            client.AddRequestHeader("X-MBX-APIKEY", Account.Key);

            if (client.Method == "POST")
            {
                client.SetRequestContent(qscoll.ToString());
            }
            else
            {
                // The URL is rebuilt as https from the host and path only, and the signed
                // collection replaces the original query.
                client.Url = HttpUtils.AddQuery("https://" + uri.Host + uri.AbsolutePath, qscoll.ToString());
            }
        }

        protected override Task OpenWebSocketConnection()
        {
            // Incoming frames go to WebSocketMessageHandler.Handle, and the options set
            // MinSendInterval for outgoing messages.
            return WebSocketService.Open(Account, SocketEndpoint, new WebsocketOptions(WebSocketMessageHandler.Handle)
            {
                MinSendInterval = 250
            });
        }

        /// <summary>
        /// This is a signed GET whose JSON response is deserialized into AccountInfo.
        /// </summary>
        internal async Task<AccountInfo> GetAccountInfo()
        {
            var request = new HttpClient($"{Endpoint}account", HttpMethod.GET);
            await SendSignedRequest(request);
            return request.ResponseText.ParseJsonObject<AccountInfo>();
        }
    }
}
