/*
 * Exception raised for HTTP failures that carries the status code, body text, both header
 * collections and the request URL. HttpClient fills it for non-success responses and wraps
 * transport errors in it. GetHeader looks a name up across both header collections.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;

namespace RalroRel
{
	public class HttpRequestExceptionEx : Exception
	{
		public HttpRequestExceptionEx(string responseText) : base(responseText)
		{
			_ResponseText = responseText;
		}

		/// <summary>
		/// Wraps a transport error. Code stays 0 and no body or headers are kept.
		/// </summary>
		public HttpRequestExceptionEx(HttpRequestException ex) : base(ex.Message, ex)
		{
		}

		public HttpRequestExceptionEx(string reasonPhrase, int statusCode, string responseText, HttpResponseHeaders headers, HttpContentHeaders contentHeaders) : base(reasonPhrase)
		{
			_Code = statusCode;
			_ResponseText = responseText;
			_ResponseHeaders = headers;
			_ContentHeaders = contentHeaders;
		}

		private readonly int _Code;
		private readonly string _ResponseText;
		private readonly HttpResponseHeaders _ResponseHeaders;
		private readonly HttpContentHeaders _ContentHeaders;
		private string _Url;

		public int Code
		{
			get { return _Code; }
		}

		public string Content
		{
			get { return this._ResponseText; }
		}

		/// <summary>
		/// Contains response header (can be null)
		/// </summary>
		public HttpResponseHeaders Headers
		{
			get { return _ResponseHeaders; }
		}

		public HttpContentHeaders ContentHeaders
		{
			get { return _ContentHeaders; }
		}

		/// <summary>
		/// HttpClient sets this only in GetResponseAsync's non-success path.
		/// </summary>
		public string Url
		{
			get { return _Url; }
			set { _Url = value; }
		}

		/// <summary>
		/// Get header from Response.Headers or ContentHeaders
		/// </summary>
		/// <param name="headerName"></param>
		public string GetHeader(string headerName)
		{
			// A null or blank name returns null. Response headers are searched before content
			// headers, and multiple values are joined with "; ".
			if (string.IsNullOrWhiteSpace(headerName)) return null;
			IEnumerable<string> headers;
			if (Headers != null && Headers.TryGetValues(headerName, out headers))
			{
				return string.Join("; ", headers);
			}
			if (ContentHeaders != null && ContentHeaders.TryGetValues(headerName, out headers))
			{
				return string.Join("; ", headers);
			}
			return null;
		}
	}
}
