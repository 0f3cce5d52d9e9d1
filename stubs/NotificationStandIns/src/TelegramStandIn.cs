// Stands in for the Telegram Bot API (api.telegram.org; QUALAFEN_ENDPOINT_TELEGRAM points the
// program here). Serves /bot<key>/sendMessage with chat_id and text (query or form body) on
// 127.0.0.1, records every message and answers as the API does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;

namespace NotificationStandIns
{
    public sealed class TelegramStandIn : IDisposable
    {
        public sealed class Message
        {
            public string Key, ChatId, Text;
        }

        private readonly HttpListener _listener = new HttpListener();
        public List<Message> Received { get; } = new List<Message>();
        public Action<Message> OnMessage;
        public string BaseUrl { get; }

        public TelegramStandIn(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); } catch { return; }
                    Handle(context);
                }
            });
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var args = HttpUtility.ParseQueryString(request.Url.Query);
            if (request.HasEntityBody)
                args.Add(HttpUtility.ParseQueryString(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd()));
            var path = Regex.Match(request.Url.AbsolutePath, "^/bot([^/]+)/sendMessage$");
            string json;
            if (!path.Success)
            {
                context.Response.StatusCode = 404;
                json = "{\"ok\":false,\"error_code\":404,\"description\":\"Not Found\"}";
            }
            else if (string.IsNullOrEmpty(args["chat_id"]) || string.IsNullOrEmpty(args["text"]))
            {
                context.Response.StatusCode = 400;
                json = "{\"ok\":false,\"error_code\":400,\"description\":\"Bad Request: " + (string.IsNullOrEmpty(args["chat_id"]) ? "chat_id" : "message text") + " is empty\"}";
            }
            else
            {
                // Any key and chat id are accepted here, while the Bot API answers 401
                // Unauthorized for a token it does not know and 400 for a chat it cannot find.
                var message = new Message { Key = path.Groups[1].Value, ChatId = args["chat_id"], Text = args["text"] };
                int id;
                lock (Received) { Received.Add(message); id = Received.Count; }
                OnMessage?.Invoke(message);
                // chat.id is written as a JSON string where the Bot API sends an integer, and the
                // chat has no type field.
                json = "{\"ok\":true,\"result\":{\"message_id\":" + id + ",\"chat\":{\"id\":" + HttpUtility.JavaScriptStringEncode(message.ChatId, true)
                       + "},\"date\":" + DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ",\"text\":" + HttpUtility.JavaScriptStringEncode(message.Text, true) + "}}";
            }
            var bytes = Encoding.UTF8.GetBytes(json);
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose() => _listener.Close();
    }
}
