/*
 * Base for this exchange's API classes, holding the account, the REST endpoint and the signing
 * step used by the shared ApiBase pipeline. SignRequest rewrites a client's URL into signed form.
 * It merges the auth parameters and the request's own sorted query into one query, then signs the
 * newline-joined method, host, path and query with HMAC-SHA256 and the account secret, and appends
 * the Base64 signature. Failures are detected from the JSON status field. WebSocket connections
 * use gzip compression and the shared message handler.
 */
using Ixvanix.Common.Helpers;
using Ixvanix.Common.SDK;
using Ixvanix.Exchange.Huobi.Misc;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Misc;
using RalroRel;
using Newtonsoft.Json.Linq;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using static Ixvanix.Models.Constants.Constants.Endpoints;

namespace Ixvanix.Exchange.Huobi
{
    public abstract class Api : ApiBase
    {
        /// <summary>
        /// When set, the environment variable overrides the default endpoint; it is read again on
        /// each access.
        /// </summary>
        protected static string Endpoint => Environment.GetEnvironmentVariable("QUALAFEN_ENDPOINT_HUOBI") ?? "https://api.huobi.pro";

        private readonly Account _account;
        protected Account Account => _account;

        protected Api(ExchangeBase account) : base(account)
        {
            // The cast throws InvalidCastException if any other ExchangeBase subclass is passed.
            _account = (Account)account;
        }

        public override void SignRequest(HttpClient client)
        {
            var url = new Uri(client.Url);
            var query = HttpUtility.ParseQueryString(string.Empty);

            query["AccessKeyId"] = _account.Key;
            query["SignatureMethod"] = "HmacSHA256";
            query["SignatureVersion"] = "2";
            query["Timestamp"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss");

            var sortedParams = HttpUtils.SortQueryParamsAscending(url.Query);
            var querypart = HttpUtility.ParseQueryString(sortedParams);

            foreach (var key in querypart.Keys)
            {
                query.Add(key.ToString(), querypart[key.ToString()].ToString());
            }

            // Spaces encoded as plus are rewritten to %20, so the signed text and the sent URL
            // carry the same encoding.
            string q = query.ToString().Replace("+", "%20");

            var preSignText = CreatePreSignText(client.Method, url, q);

            var signature = Sign(preSignText, _account.Secret);

            // The URL is rebuilt as https on the original host and path; the signature is
            // URL-encoded because Base64 may contain plus, slash and equals.
            client.Url = $"https://{url.Host}{url.AbsolutePath}?{q}&Signature={StringUtils.UpperCaseUrlEncode(signature)}";
        }

        string Sign(string message, string key)
        {
            // A null secret is treated as empty, so signing still yields a value instead of
            // throwing.
            key = key ?? "";
            ASCIIEncoding encoder = new ASCIIEncoding();
            byte[] keyByte = encoder.GetBytes(key);
            byte[] hashmessage = encoder.GetBytes(message);

            using (HMACSHA256 hmacsha256 = new HMACSHA256(keyByte))
            {
                return Convert.ToBase64String(hmacsha256.ComputeHash(hashmessage));
            }
        }

        string CreatePreSignText(string method, Uri url, string query)
        {
            return $"{method}\n{url.Host}\n{url.AbsolutePath}\n{query}";
        }

        protected override bool IsRequestFailed(HttpClient client)
        {
            return JObject.Parse(client.ResponseText)["status"].ToString() == "error";
        }

        protected override async Task OpenWebSocketConnection()
        {
            await WebSocketService.Open(_account, HuobiWSS, new WebsocketOptions(WebSocketMessageHandler.Handle)
            {
                CompressionMode = WebSocketCompressionMode.Gzip
            });
        }
    }
}
