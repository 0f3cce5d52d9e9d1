/*
 * Holds a pushed kline message: Arg names the channel and instrument, and Data holds each entry as
 * a positional list of strings.
 */
namespace Ixvanix.Exchange.Okex.Models.WebSocket
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

	/// <summary>
	/// https://www.okex.com/docs/en/#ws_swap_futures_kline
	/// </summary>
	internal class KlineUpdate
    {
		public KlineUpdate()
		{
		}

		[JsonProperty("arg")]
		public Arg Arg { get; set; }

		[JsonProperty("data")]
		public IList<IList<string>> Data { get; set; }
	}
}
