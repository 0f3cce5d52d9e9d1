/*
 * Wraps a bars query reply: Code and Msg carry the status, and Data holds each bar as a positional
 * list of strings.
 */
namespace Ixvanix.Exchange.Okex.Models
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    internal class GetBarsResponse
    {
		public GetBarsResponse()
        {
        }

		[JsonProperty("code")]
		public string Code { get; set; }

		[JsonProperty("msg")]
		public string Msg { get; set; }

		[JsonProperty("data")]
		public IList<IList<string>> Data { get; set; }
	}
}
