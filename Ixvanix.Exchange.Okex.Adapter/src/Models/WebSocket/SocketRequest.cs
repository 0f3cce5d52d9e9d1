/*
 * WebSocket message shape: Op and a list of Arg channel and instrument pairs, mapped to the JSON
 * keys op and args.
 */
namespace Ixvanix.Exchange.Okex.Models.WebSocket
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

	internal class SocketRequest
	{
		public SocketRequest()
		{
		}

		/// <summary>
		/// subscribe		unsubscribe		login
		/// </summary>
		[JsonProperty("op")]
		public string Op { get; set; }

		[JsonProperty("args")]
		public IList<Arg> Args { get; set; }
	}
}
