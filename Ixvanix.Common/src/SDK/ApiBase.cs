using System;
using System.Net;
using System.Threading.Tasks;
using Ixvanix.Common.Helpers;
using Ixvanix.Models.Models.Exchanges;
using RalroRel;

namespace Ixvanix.Common.SDK
{
    /// <summary>
    /// Base for exchange API clients: sends requests through SendSignedRequest or
    /// SendUnsignedRequest and manages websocket subscriptions for the account passed to the
    /// constructor.
    /// </summary>
    public abstract class ApiBase : IExchangeBaseApi
    {
        public IWebSocketService WebSocketService { get; set; }
        /// <summary>
        /// Implementations add the exchange's credentials to the client; it is called only for
        /// signed requests, before the response is read.
        /// </summary>
        public abstract void SignRequest(HttpClient client);

        private readonly ExchangeBase _account;

        protected ApiBase(ExchangeBase account)
        {
            _account = account;
        }

        private ExchangeBase GetAccount() => _account;

        /// <summary>
        /// Override to detect an exchange error returned inside a normal response; returning true
        /// makes the request throw a WebException carrying the response text.
        /// </summary>
        protected virtual bool IsRequestFailed(HttpClient client) => false;

        private async Task SendRequestInt(HttpClient client, bool shouldSign, bool awaitFullResponse)
        {
            if (shouldSign)
                SignRequest(client);
            // Both public send methods pass true here, so the full response is awaited before
            // ResponseText is checked.
            await client.GetResponseAsync(awaitFullResponse);

            // Skip failed request check if response is json array
            if(!client.ResponseText.IsJsonArray())
                if (IsRequestFailed(client))
                    throw new WebException(client.ResponseText);
        }

        protected async Task OpenWebSocketSubscription(string id, object body)
        {
            // Opens the connection lazily on the first subscription, so exchanges that never
            // subscribe need not override OpenWebSocketConnection.
            if (!await WebSocketService.IsConnectionExist(GetAccount()))
                await OpenWebSocketConnection();
            
            await WebSocketService.Subscribe(GetAccount(), body, id);
        }

        protected async Task CloseWebSocketSubscription(string id, object body)
        {
            await WebSocketService.Unsubscribe(GetAccount(), body, id);
        }

        /// <summary>
        /// By overriding this method make sure WebSocketService.Open method is called properly.
        ///  <para>
        /// Note: This method just open a websocket connection and not subscribe to anything.
        /// </para>
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        protected virtual Task OpenWebSocketConnection() => throw new NotSupportedException();

        /// <summary>
        /// Sends the signed request.
        /// </summary>
        /// <param name="client">The client.</param>
        public async Task SendSignedRequest(HttpClient client)
        {
            await SendRequestInt(client, true, true);
        }

        /// <summary>
        /// Sends the unsigned request.
        /// </summary>
        /// <param name="client">The client.</param>
        public async Task SendUnsignedRequest(HttpClient client)
        {
            await SendRequestInt(client, false, true);
        }
    }
}
