/*
 * An exchange account that signs in with an API key and secret, and which enables trading only
 * when both are present and the keys are not flagged invalid.
 */
using Ixvanix.Models.Models.Exchanges;
using System;

namespace Ixvanix.Models.Models
{
    [Serializable]
    public abstract class KeySecretAuthExchangeBase : ExchangeBase
    {
        protected KeySecretAuthExchangeBase()
        {
                
        }

        public string Key { get; set; }
        public string Secret { get; set; }
        /// <summary>
        /// A key of whitespace still counts as present, because only null or empty disables
        /// trading.
        /// </summary>
        public override bool IsTradingEnabled => !IsInvalidKeys && !string.IsNullOrEmpty(Key) && !string.IsNullOrEmpty(Secret);
    }
}
