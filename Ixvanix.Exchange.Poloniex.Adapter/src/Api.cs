/*
 * Base class for the exchange's API classes. It supplies the REST endpoint, the request signing,
 * the failure check and the websocket connection setup. Each subclass gets its Account from the
 * constructor, and SignRequest uses that account's Key and Secret. Both the REST and websocket
 * addresses can be overridden through environment variables.
 */
using System.Text;
using System.Threading.Tasks;
using Ixvanix.Models.Models.Exchanges;
using System;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Poloniex.Misc;
using Ixvanix.Exchange.Poloniex.Models.WebSocket;
using Ixvanix.Common.Helpers;
using Ixvanix.Models.Constants;
using RalroRel;
using Newtonsoft.Json.Linq;
using Ixvanix.Models.Models.Misc;

namespace Ixvanix.Exchange.Poloniex
{
    public abstract class Api : ApiBase
    {
        /// <summary>
        /// The environment variable is read on every access, so a change takes effect without a
        /// restart; when it is unset, the built-in default address is used.
        /// </summary>
        protected static string Endpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_POLONIEX") ?? "https://api.poloniex.com";
        private readonly Account _account;
        protected Api(ExchangeBase account) : base(account)
        {
            // Any account that is not this exchange's Account fails here with an
            // InvalidCastException.
            _account = (Account)account;
        }

        protected Account Account => _account;

        public override void SignRequest(HttpClient client)
        {
            //https://docs.poloniex.com/#authentication
            var locallyParsedUri = new Uri(client.Url);
            // The same timestamp goes into both the signed message and the timestamp header, so
            // the server can rebuild the message.
            var timestamp = DateUtils.GetTimestampInMiliseconds();
            string message = string.Empty;

            if (client.Method == HttpVerbs.Get)
            {
                var httpValues = System.Web.HttpUtility.ParseQueryString(locallyParsedUri.Query);

                // For GET, the timestamp joins the query parameters before they are sorted, so the
                // signed string lists all parameters in ascending order.
                httpValues[HttpHeaders.X_REQ_TIMESTAMP] = timestamp.ToString();
                message = HttpUtils.SortQueryParamsAscending(httpValues.ToString());
            }
            else if (client.Method == HttpVerbs.Post)
            {
                message = "requestBody=" + client.Content + "&signTimestamp=" + timestamp;
            }
            else if (client.Method == HttpVerbs.Delete)
            {
                message = "signTimestamp=" + timestamp;
            }

            // The final string to sign is method, path and parameter string, separated by
            // newlines; for a method other than GET, POST or DELETE the parameter part stays
            // empty.
            message = client.Method + "\n" + locallyParsedUri.AbsolutePath + "\n" + message;

            var hmac = new System.Security.Cryptography.HMACSHA256(Encoding.UTF8.GetBytes(_account.Secret));
            // The signature is an HMAC-SHA256 of the message, keyed with the UTF-8 account secret
            // and Base64-encoded.
            var signature = Convert.ToBase64String(hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(message)));

            client.AddRequestHeader(HttpHeaders.X_API_ACCESS_KEY, _account.Key);
            client.AddRequestHeader(HttpHeaders.X_REQ_TIMESTAMP, timestamp.ToString());
            client.AddRequestHeader(HttpHeaders.X_API_SIGN, signature);
        }

        /// <summary>
        /// A response counts as failed only when it is a JSON object with a non-empty top-level
        /// "code"; an empty body counts as success.
        /// </summary>
        protected override bool IsRequestFailed(HttpClient client)
        {
            if (string.IsNullOrEmpty(client.ResponseText))
                return false;

            JObject jsonObject = JObject.Parse(client.ResponseText);

            if (!jsonObject.ContainsKey("code"))
                return false;

            return !string.IsNullOrEmpty(jsonObject["code"].ToString());
        }

        protected override Task OpenWebSocketConnection()
        {
            // Every incoming frame is routed to WebSocketMessageHandler.Handle, and the connection
            // is pinged with a PingInterval of 10000.
            return WebSocketService.Open(_account, Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_POLONIEX_WS") ?? "wss://ws.poloniex.com/ws/public", new WebsocketOptions(WebSocketMessageHandler.Handle) { PingInterval = 10000 });
        }
    }
}
