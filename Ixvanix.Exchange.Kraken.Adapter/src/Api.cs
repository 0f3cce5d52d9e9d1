/*
 * Base class for the adapter's API classes, supplying endpoints, request signing, failure
 * detection and the websocket connection. Host comes from an environment variable with a fixed
 * fallback, and the public and private endpoints are both built on it. The constructor requires an
 * Account instance, whose key and base64 secret are used for signing.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Kraken.Misc;
using Ixvanix.Exchange.Kraken.Models;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Misc;
using RalroRel;

namespace Ixvanix.Exchange.Kraken
{
    public abstract class Api : ApiBase
    {
        private static string Host => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_KRAKEN") ?? "https://api.kraken.com";
        protected static string Endpoint => Host + "/0/private";
        protected string PublicEndpoint => $"{Host}/0/public";
        private readonly Account _account;

        protected Api(ExchangeBase account) : base(account)
        {
            _account = (Account)account;
        }

        protected Account Account => _account;

        public override void SignRequest(HttpClient client)
        {
            // Ticks are 100 ns, so adding 10,000,000 puts the nonce one second ahead of local
            // time.
            var nonce = DateTime.Now.Ticks + 10000000L;
            // The body becomes nonce=N alone, or nonce=N&existing when content was already set.
            client.SetRequestContent($"nonce={nonce}{(!string.IsNullOrEmpty(client.Content) ? $"&{client.Content}" : string.Empty)}");
            // Adding char zero to the long nonce is numeric addition of 0, so the message is just
            // the nonce digits followed by the request content.
            var message = (nonce + Convert.ToChar(0)).ToString() + client.Content;
            var hash256Bytes = message.Sha256Hash();
            var url = new System.Uri(client.Url);
            var uriBytes = Encoding.UTF8.GetBytes(url.AbsolutePath);
            // The HMAC input is the URL path bytes followed by the SHA-256 digest of the message.
            var inArray = new byte[uriBytes.Length + hash256Bytes.Length];

            Buffer.BlockCopy(uriBytes, 0, inArray, 0, uriBytes.Length);
            Buffer.BlockCopy(hash256Bytes, 0, inArray, uriBytes.Length, hash256Bytes.Length);

            // FromBase64String throws if the secret is not valid base64.
            var hmac = new HMACSHA512(System.Convert.FromBase64String(Account.Secret));
            var signBytes = hmac.ComputeHash(inArray);

            client.AddRequestHeader("API-Key", Account.Key);
            client.AddRequestHeader("API-Sign", System.Convert.ToBase64String(signBytes));
        }

        protected override bool IsRequestFailed(HttpClient client)
        {
            var response = Utils.ParseJsonObject<BaseResponse>(client.ResponseText);

            // A null or empty error list counts as success, and any entry marks the request as
            // failed.
            if (response.Error == null)
            {
                return false;
            }

            return response.Error.Any();
        }

        protected override Task OpenWebSocketConnection()
        {
            return WebSocketService.Open(Account, Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_KRAKEN_WS") ?? "wss://ws-auth.kraken.com/", new WebsocketOptions(WebSocketMessageHandler.Handle)
            {
                PingInterval = 30000
            });
        }
    }
}
