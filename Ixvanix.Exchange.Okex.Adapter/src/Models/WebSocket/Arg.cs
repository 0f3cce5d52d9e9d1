/*
 * One channel and instrument pair, used as an element of a WebSocket request's args list and as
 * the arg of a kline update.
 */
namespace Ixvanix.Exchange.Okex.Models.WebSocket
{
	using Newtonsoft.Json;

	internal class Arg
    {
		public Arg()
        {
        }

		[JsonProperty("channel")]
		public string Channel { get; set; }

		[JsonProperty("instId")]
		public string InstId { get; set; }
	}
}
