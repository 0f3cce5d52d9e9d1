namespace Ixvanix.Exchange.Okex.Models.WebSocket
{
	using System.Collections.Generic;
	using Newtonsoft.Json;

	/// <summary>
	/// Request whose args are plain strings rather than channel objects.
	/// </summary>
	internal class SubscribeRequest
	{
		public SubscribeRequest()
        {
        }

		/// <summary>
		/// subscribe		unsubscribe		login
		/// </summary>
		[JsonProperty("op")]
		public string Op { get; set; }

		/// <summary>
		/// e.g. btc_usd_this_week btc_usd_next_week btc_usd_quarter
		/// </summary>
		[JsonProperty("args")]
		public IList<string> Args { get; set; }
	}
}
