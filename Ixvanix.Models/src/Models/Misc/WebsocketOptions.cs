/*
 * Settings for a websocket connection. The response handler is fixed at construction, while the
 * compression mode, the ping interval and the minimum gap between sends can be changed.
 */
using Ixvanix.Models.Enums;
using System;
using System.Collections.Generic;

namespace Ixvanix.Models.Models.Misc
{
    public class WebsocketOptions
    {
        private WebSocketCompressionMode _compressionMode;
        /// <summary>
        /// Readonly and set only by the constructor, so every reader of ResponseHandler gets the
        /// same delegate. It receives a string, a dictionary of values and these options, and
        /// returns an object.
        /// </summary>
        private readonly Func<string, Dictionary<string, object>, WebsocketOptions, object> _responseHandler;
        /// <summary>
        /// Both intervals are nullable, and null leaves them unset.
        /// </summary>
        private int? _pingInterval;
        private int? _minSendInterval;

        public WebsocketOptions(Func<string, Dictionary<string, object>, WebsocketOptions, object> responseHandler)
        {
            _responseHandler = responseHandler;
        }

        public WebSocketCompressionMode CompressionMode
        {
            get => _compressionMode;
            set => _compressionMode = value;
        }

        public Func<string, Dictionary<string, object>, WebsocketOptions, object> ResponseHandler => _responseHandler;

        public int? PingInterval
        {
            get => _pingInterval;
            set => _pingInterval = value;
        }

        public int? MinSendInterval
        {
            get => _minSendInterval;
            set => _minSendInterval = value;
        }
    }
}
