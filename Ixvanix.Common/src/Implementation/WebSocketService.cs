/*
 * Keeps one WebsocketClient per exchange account and routes its traffic. Open creates and starts a
 * client under a process-wide semaphore. It also registers two handlers: one replays the account's
 * stored subscription commands after a reconnection, and one passes each incoming message,
 * decompressed when configured, to the account's response handler. That handler's result is either
 * sent back over the socket or pushed to the trigger service as notifications tagged with the
 * account id. Subscribe and Unsubscribe send throttled commands and maintain the per-account
 * subscription map, which a delayed check uses to dispose a client left with no subscriptions.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Ixvanix.Common.Helpers;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Misc;
using Ixvanix.Requests.Notifications.WebSocket;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Websocket.Client;

namespace Ixvanix.Common.Implementation
{
    public class WebSocketService : IWebSocketService
    {
        private readonly ILogger<WebSocketService> _logger;
        private readonly ITriggerService _triggerService;
        /// <summary>
        /// Clients are stored under "WebSocketService_" plus the account id, and every lookup here
        /// rebuilds that key.
        /// </summary>
        private readonly Dictionary<string, WebsocketClient> _clients = new();
        private readonly Dictionary<string, WebsocketOptions> _options = new();
        /// <summary>
        /// Per-account time of the last ping, or of the first message seen; a null entry is treated
        /// like a missing one.
        /// </summary>
        private readonly Dictionary<string, DateTime?> _lastPingDate = new();
        /// <summary>
        /// Maps account id to subscription id to the command object that was sent, so Recover can
        /// resend each command after a reconnection.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, object>> _subscriptions = new();
        /// <summary>
        /// One semaphore per account, so that throttled sends for that account run one at a time.
        /// </summary>
        private readonly ConcurrentDictionary<string, SemaphoreSlim> _sendLocks = new ConcurrentDictionary<string, SemaphoreSlim>();
        /// <summary>
        /// UTC time of each account's last throttled send, used to compute the wait before the next
        /// one.
        /// </summary>
        private readonly ConcurrentDictionary<string, DateTime> _lastSendTimes = new ConcurrentDictionary<string, DateTime>();
        /// <summary>
        /// Static, so Open and Close calls are serialised across every instance of the service, not
        /// just this one.
        /// </summary>
        private static readonly SemaphoreSlim OpenCloseLock = new SemaphoreSlim(1);
        private static readonly object _lock = new object();
        
        public WebSocketService(ILogger<WebSocketService> logger, ITriggerService triggerService)
        {
            _logger = logger;
            _triggerService = triggerService;
        }
        
        public Task<bool> IsConnectionExist(ExchangeBase account)
        {
            var client = GetClient(account);
            return Task.FromResult(client?.IsRunning ?? false);
        }

        public async Task Open(ExchangeBase account, string url, WebsocketOptions options)
        {
            await OpenCloseLock.WaitAsync();
            
            try
            {
                // A running client is kept as is; a stopped one is disposed and replaced below.
                if (GetClient(account)?.IsRunning ?? false) return;
                GetClient(account)?.Dispose();
                
                var client = new WebsocketClient(new Uri(url)) {ReconnectTimeout = TimeSpan.FromSeconds(90)};
                client.ReconnectionHappened.Subscribe(_ => Recover(account.Id, client));
                client.MessageReceived.Subscribe(_ => Handle(client, _, account.Id));

                lock (_lock)
                {
                    // Opening resets the account's subscription map, dropping subscriptions
                    // recorded for a previous client.
                    _subscriptions[account.Id] = new Dictionary<string, object>();
                    _options[account.Id] = options;
                }

                // StartOrFail throws when the connection can't be made; the catch logs and
                // rethrows, and the finally still releases the semaphore.
                await client.StartOrFail();

                while (!client.IsRunning)
                    await Task.Delay(100);

                // The client becomes visible to GetClient only once it is running, so callers in
                // between still see the old entry or none.
                _clients[$"{nameof(WebSocketService)}_{account.Id}"] = client;
            }
            catch (Exception e)
            {
                _logger.LogError(e, nameof(Open));
                throw;
            }
            finally
            {
                OpenCloseLock.Release();
            }
        }

        /// <summary>
        /// Being async void, nothing awaits this, so exceptions must be caught here. Commands are
        /// resent through the throttled Send, so MinSendInterval spacing applies. For example,
        /// three stored commands with a 500 ms interval leave at least 1000 ms between the first
        /// and third.
        /// </summary>
        private async void Recover(string id, WebsocketClient client)
        {
            try
            {
                if (_subscriptions == null) return;
                var subscriptions = _subscriptions[id]?.Select(_ => _.Value).ToList();

                if (subscriptions != null && subscriptions.Any())
                {
                    foreach (var command in subscriptions)
                        await Send(id, client, command.ToJsonString());
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, nameof(Recover));
            }
        }

        private void Handle(WebsocketClient client, ResponseMessage response, string id)
        {
            try
            {
                var options = _options[id];
                var text = response.Text;

                // Binary frames are decompressed only when the options name a compression mode;
                // otherwise the frame's text is used.
                if (response.Binary != null && options.CompressionMode != WebSocketCompressionMode.None)
                {
                    text = Decompress(options.CompressionMode, response.Binary);
                }
                
                var result = options.ResponseHandler(text, null, options);
                // The string check must come first: a string is also IEnumerable and would
                // otherwise fall into the notification branch. Results of any other type are
                // ignored.
                if (result is string command)
                {
                    client.Send(command);
                }
                else if (result is IEnumerable notifications)
                {
                    // OfType skips any items that are not notifications.
                    foreach (var notification in notifications.OfType<WebsocketNotification>())
                    {
                        notification.ExchangeId = id;
                        _triggerService.Push(notification);
                    }
                }
                else if (result is WebsocketNotification notification)
                {
                    notification.ExchangeId = id;
                    _triggerService.Push(notification);
                }
                
                // Pings are only considered when a message arrives, so a connection that receives
                // nothing sends no pings from here.
                Ping(id, options, client);
            }
            catch (Exception e)
            {
                // A failure on one message is logged as a warning and does not stop later
                // messages.
                _logger.LogWarning(e, nameof(Handle));
            }
        }
        
        /// <summary>
        /// The first call for an account only records the time. Later calls ask the response
        /// handler with the text "ping" once more than PingInterval ms have passed, and send
        /// whatever string it returns. For example, with an interval of 20000, a time recorded at
        /// 10:00:00 and a message at 10:00:25, the elapsed 25000 exceeds 20000, so a ping goes out.
        /// The recorded time resets even if the handler returns no string.
        /// </summary>
        private void Ping(string id, WebsocketOptions options, WebsocketClient client)
        {
            if (options.PingInterval == null) return;

            if (_lastPingDate.ContainsKey(id))
            {
                if (_lastPingDate[id] == null)
                {
                    _lastPingDate[id] = DateTime.Now;
                    return;
                }
            }
            else
            {
                _lastPingDate[id] = DateTime.Now;
                return;
            }

            var now = DateTime.Now;
            var current = _lastPingDate[id];
            var total = (now - current)?.TotalMilliseconds;
            
            if (total > options.PingInterval)
            {
                string command = options.ResponseHandler("ping", null, options) as string;
                if (command != null) client.Send(command);
                _lastPingDate[id] = DateTime.Now;
            }
        }

        /// <summary>
        /// The command is sent as JSON before being recorded, so a failed send leaves it
        /// unrecorded. Reusing a subscription id replaces the earlier command.
        /// </summary>
        public async Task Subscribe(ExchangeBase account, object command, string subscriptionId)
        {
            var client = GetClient(account);
            if (client == null) throw new Exception("Client is null");
            
            await Send(account.Id, client, command.ToJsonString());
            
            lock (_lock)
            {
                _subscriptions[account.Id][subscriptionId] = command;
            }
        }

        /// <summary>
        /// Removing an unknown id does nothing, but the 30-second close check is still scheduled
        /// while the account has a map.
        /// </summary>
        public async Task Unsubscribe(ExchangeBase account, object command, string subscriptionId)
        {
            var client = GetClient(account);
            if (client == null) throw new Exception("Client is null");
            
            await Send(account.Id, client, command.ToJsonString());
            
            lock (_lock)
            {
                if (_subscriptions.ContainsKey(account.Id))
                {
                    _subscriptions[account.Id].Remove(subscriptionId);
                    StartCloseDelay(account.Id, client);
                }
            }
        }

        /// <summary>
        /// Keeps sends for one account at least MinSendInterval ms apart. For example, with an
        /// interval of 1000 and a last send 300 ms ago, the delay is 700 ms. The first send for an
        /// account goes out at once. Holding the semaphore through the delay makes later callers
        /// queue behind it.
        /// </summary>
        private async Task Send(string accountId, WebsocketClient client, string command)
        {
            var minInterval = _options.TryGetValue(accountId, out var options) ? (options.MinSendInterval ?? 0) : 0;
            var sendLock = _sendLocks.GetOrAdd(accountId, key => new SemaphoreSlim(1, 1));
            
            await sendLock.WaitAsync();
            try
            {
                if (_lastSendTimes.TryGetValue(accountId, out var lastSendTime))
                {
                    var delay = minInterval - (DateTime.UtcNow - lastSendTime).TotalMilliseconds;
                    if (delay>0) await Task.Delay(TimeSpan.FromMilliseconds(delay));
                }
                
                client.Send(command);
                _lastSendTimes[accountId] = DateTime.UtcNow;
            }
            finally
            {
                sendLock.Release();
            }
        }

        /// <summary>
        /// Fire-and-forget: if a subscription is added within the 30 seconds, the client stays
        /// open. The map entry is removed only if it still holds this client, so a client opened
        /// meanwhile is left in place.
        /// </summary>
        private async void StartCloseDelay(string id, WebsocketClient client)
        {
            await Task.Delay(30000);
            
            lock (_lock)
            {
                if (!_subscriptions[id].Any())
                {
                    client.Dispose();
                    var key = $"{nameof(WebSocketService)}_{id}";
                    if (_clients.TryGetValue(key, out var current) && current == client) _clients.Remove(key);
                }
            }
        }

        /// <summary>
        /// Sends the raw text directly, without the per-account spacing and semaphore of the
        /// private Send.
        /// </summary>
        public Task Send(ExchangeBase account, string command)
        {
            var client = GetClient(account);
            if (client == null) throw new Exception("Client is null");

            client.Send(command);
            return Task.CompletedTask;
        }

        public async Task Reconnect(ExchangeBase account)
        {
            try
            {
                var client = GetClient(account);
                if (client == null) throw new Exception("Client is null");
                
                await client.Reconnect();
            }
            catch (Exception e)
            {
                _logger.LogError(e, nameof(Reconnect));
                throw;
            }
        }

        public bool HasAnySubscriptions(ExchangeBase account)
        {
            lock (_lock)
            {
                // The dictionary indexer throws KeyNotFoundException for an account that was never
                // opened.
                return _subscriptions[account.Id].Any();
            }
        }

        /// <summary>
        /// Disposes and forgets the client but keeps the account's subscriptions and options;
        /// throws when no client is registered.
        /// </summary>
        public async Task Close(ExchangeBase account)
        {
            await OpenCloseLock.WaitAsync();
    
            try
            {
                var client = GetClient(account);
                if (client == null) throw new Exception("Client is null");
                    
                client.Dispose();
                _clients.Remove($"{nameof(WebSocketService)}_{account.Id}");
            }
            catch (Exception e)
            {
                _logger.LogError(e, nameof(Close));
                throw;
            }
            finally
            {
                OpenCloseLock.Release();
            }
        }
        
        private WebsocketClient GetClient(ExchangeBase account)
        {
            return _clients.ContainsKey($"{nameof(WebSocketService)}_{account.Id}")
                ? _clients[$"{nameof(WebSocketService)}_{account.Id}"]
                : null;
        }

        /// <summary>
        /// Reads the whole decompressed payload as text with StreamReader's default encoding
        /// detection. Any mode other than Gzip or Deflate throws NotSupportedException, which
        /// Handle logs as a warning.
        /// </summary>
        private string Decompress(WebSocketCompressionMode mode, byte[] data)
        {
            if (mode == WebSocketCompressionMode.Gzip)
            {
                using var input = new MemoryStream(data);
                using var stream = new GZipStream(input, CompressionMode.Decompress);
                using var reader = new StreamReader(stream);

                return reader.ReadToEnd();
            }
            
            if (mode == WebSocketCompressionMode.Deflate)
            {
                using var input = new MemoryStream(data);
                using var stream = new DeflateStream(input, CompressionMode.Decompress);
                using var reader = new StreamReader(stream);

                return reader.ReadToEnd();
            }

            throw new NotSupportedException();
        }
    }
}
