/*
 * Base class for the exchange's API classes. It picks the REST endpoint, signs private requests
 * with HMAC-SHA256 headers and treats any response code other than "200000" as a failure. It opens
 * the WebSocket by first fetching a token and a server list over REST.
 */
using Ixvanix.Common.Constants;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Exchange.KuCoin.Constants;
using Ixvanix.Exchange.KuCoin.Models;
using Ixvanix.Exchange.KuCoin.Misc;
using Ixvanix.Models.Models.Misc;
using Newtonsoft.Json.Linq;
using RalroRel;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Ixvanix.Exchange.KuCoin
{
    public abstract class Api : ApiBase
    {
        /// <summary>
        /// This is read on each access, so a set environment variable overrides the default host.
        /// </summary>
        protected static string Endpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_KUCOIN") ?? "https://api.kucoin.com";
        private readonly Account _account;

        protected Api(ExchangeBase account) : base(account)
        {
            // The cast throws InvalidCastException for any other ExchangeBase type.
            _account = (Account)account;
        }

        protected Account Account => _account;

        public override void SignRequest(HttpClient client)
        {
            var url = new Uri(client.Url);
            var timestamp = DateUtils.GetTimestampInMiliseconds();
            // Only POST bodies are signed; a GET signs the timestamp, "GET" and the path with
            // query.
            var body = client.Method == Constant.HttpMethod.POST ? client.Content : string.Empty;
            // The same timestamp goes into the KC-API-TIMESTAMP header, so the signed message and
            // the header agree.
            var message = timestamp + client.Method.ToUpper() + url.PathAndQuery + body;
            var signature = CalculateSignature(message, this.Account.Secret);

            client.AddRequestHeader("KC-API-KEY", this.Account.Key);
            client.AddRequestHeader("KC-API-SIGN", signature);
            client.AddRequestHeader("KC-API-TIMESTAMP", timestamp.ToString());
            // The passphrase is not sent as is: it is HMAC-signed with the secret and
            // Base64-encoded, as key version "2" expects.
            client.AddRequestHeader("KC-API-PASSPHRASE", CalculateSignature(this.Account.Passphrase, this.Account.Secret));
            client.AddRequestHeader("KC-API-KEY-VERSION", "2");
        }

        protected override bool IsRequestFailed(HttpClient client)
        {
            var response = JObject.Parse(client.ResponseText);
            // A failure is detected from the body's "code" field, not from the HTTP status alone.
            return response["code"].ToString() != "200000";
        }

        private string CalculateSignature(string text, string apiSecret)
        {
            apiSecret = apiSecret ?? string.Empty; // Ensure apiSecret is not null
            var encoding = new ASCIIEncoding();
            byte[] secretBytes = encoding.GetBytes(apiSecret);
            byte[] payloadBytes = encoding.GetBytes(text);
            using (var hmac = new HMACSHA256(secretBytes))
            {
                byte[] hash = hmac.ComputeHash(payloadBytes);

                // The raw 32-byte HMAC is sent as Base64 text.
                return Convert.ToBase64String(hash);
            }
        }

        protected override async Task OpenWebSocketConnection()
        {
            var url = Endpoint + Paths.PublicWebsocketParameters;
            var client = new HttpClient(url, Constant.HttpMethod.POST);

            await SendUnsignedRequest(client);

            var response = Utils.ParseJsonObject<GetWebSocketEndpointResponse>(client.ResponseText);
            var token = response.Data.Token;
            // Only the first instance server is used. If the list is null, the endpoint and ping
            // interval are null.
            var endpoint = response.Data.InstanceServers?.FirstOrDefault()?.Endpoint;
            var pingInterval = response.Data.InstanceServers?.FirstOrDefault()?.PingInterval;

            var options = new WebsocketOptions(WebSocketMessageHandler.Handle) { PingInterval = pingInterval };

            // The token is passed as a query parameter, and incoming messages are routed to
            // WebSocketMessageHandler.Handle.
            await this.WebSocketService.Open(this.Account, endpoint + "?token=" + token, options);
        }
    }
}
