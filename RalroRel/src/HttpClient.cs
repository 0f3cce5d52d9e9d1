/*
 * Sends HTTP requests through one of two process-wide System.Net.Http.HttpClient instances, picked
 * by NoTimeout, and keeps the last response on the instance. GetResponseAsync and UploadAsync
 * build an HttpRequestMessage from Method, Url, RequestHeaders, Content and Credentials, then send
 * it. On success they copy the status, length and headers into the Response properties. On a
 * non-success status they throw HttpRequestExceptionEx instead. A response fetched with
 * readResponse false stays open, and its body is read with GetResponseStreamAsync before Dispose
 * releases it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RalroRel.HttpServer;

namespace RalroRel
{
	public sealed class HttpClient : IDisposable
	{
		/// <summary>
		/// Buffer size for both the upload StreamContent and HttpClientHelper.Download. It is also
		/// the unit for that method's flush threshold.
		/// </summary>
		public const int TransferBlockSize = 8192;

		/// <summary>
		/// Request bodies are encoded as UTF-8, because _Encoding is readonly and only set here.
		/// </summary>
		public HttpClient(string uri, string method)
		{
			Method = method;
			Url = uri;
			RequestHeaders = new Dictionary<string, string>();
			this._Encoding = Encoding.UTF8;
		}

		/// <summary>
		/// A non-empty contentType here takes priority over any Content-Type entry in
		/// RequestHeaders (see resolveRequestContentType).
		/// </summary>
		public HttpClient(string uri, string method, string content, string contentType) : this(uri, method)
		{
			SetContent(content);
			this._RequestContentType = contentType;
		}

		public string Content { get; private set; }

		private void SetContent(string s)
		{
			this.Content = s;
		}

		public string Method { get; }

		public ICredentials Credentials { get; set; }

		public Dictionary<string, string> RequestHeaders { get; set; }

		/// <summary>
		/// Raised by one on every GetResponseAsync or UploadAsync call, including calls that throw.
		/// Reusing an instance for retries therefore counts each attempt.
		/// </summary>
		public int RequestAttemptsCount { get; private set; } = 0;

		private void SetRequestAttemptsCount(int s)
		{
			this.RequestAttemptsCount = s;
		}

		/// <summary>
		/// Only copyHttpHeaders sets this and the other Response properties, which happens after a
		/// success status. After a failed call they keep their previous values, or defaults if no
		/// call has succeeded.
		/// </summary>
		public HttpStatusCode ResponseStatusCode { get; private set; }

		private void SetResponseStatusCode(HttpStatusCode s)
		{
			this.ResponseStatusCode = s;
		}

		public long ResponseContentLength { get; private set; }

		private void SetResponseContentLength(long s)
		{
			this.ResponseContentLength = s;
		}

		public string ResponseText { get; private set; }

		private void SetResponseText(string s)
		{
			this.ResponseText = s;
		}

		public WebHeaderCollection ResponseHeaders { get; private set; }

		private void SetResponseHeaders(WebHeaderCollection s)
		{
			this.ResponseHeaders = s;
		}

		/// <summary>
		/// No ReadWriteTimeout and Timeout on http calls. ReadWriteTimeout and Timeout does not work well for streams.
		/// </summary>
		public bool NoTimeout { get; set; }

		private Encoding getEncoding()
		{
			return _Encoding;
		}

		private string getRequestContentType()
		{
			return _RequestContentType;
		}

		/// <summary>
		/// The first value ever assigned is kept in _InitialUrl. Later assignments change only the
		/// URL used for the next request.
		/// </summary>
		public string Url
		{
			get => _RequestUrl;
			set
			{
				_RequestUrl = value;
				if (_InitialUrl == null) _InitialUrl = value;
			}
		}

		/// <summary>
		/// Both clients are shared by every instance in the process and created lazily, so their
		/// settings apply to all requests.
		/// </summary>
		private static System.Net.Http.HttpClient? _HttpClient = null;
		private static System.Net.Http.HttpClient? _HttpClientNoTimeout = null;
		private static readonly Object _Locker = new object();
		static HttpClient()
		{
			ServicePointManager.DefaultConnectionLimit = int.MaxValue;
			ServicePointManager.Expect100Continue = true;
			ServicePointManager.UseNagleAlgorithm = false;
			ServicePointManager.CheckCertificateRevocationList = true;
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			// Accepts a server certificate only when the policy check reports no errors.
			ServicePointManager.ServerCertificateValidationCallback = (x, y, z, t) => t == SslPolicyErrors.None;
		}

		private static System.Net.Http.HttpClient getHttpClient()
		{
			// Double-checked locking: the unlocked test skips the lock once the client exists. The
			// locked test stops two threads from both creating one.
			if (_HttpClient == null)
			{
				lock (_Locker)
				{
					if (_HttpClient == null)
					{
						// With decompression off, response bytes and Content-Length come back
						// exactly as the server sent them.
						var httpClient = new System.Net.Http.HttpClient(new HttpClientHandler()
						{
							AutomaticDecompression = DecompressionMethods.None,
						});
						httpClient.Timeout = TimeSpan.FromMilliseconds(30000);
						_HttpClient = httpClient;
					}
				}
			}
			return _HttpClient;
		}

		private static System.Net.Http.HttpClient getHttpClientNoTimeout()
		{
			if (_HttpClientNoTimeout == null)
			{
				lock (_Locker)
				{
					if (_HttpClientNoTimeout == null)
					{
						var httpClient = new System.Net.Http.HttpClient(new HttpClientHandler()
						{
							AutomaticDecompression = DecompressionMethods.None,
						});
						httpClient.Timeout = Timeout.InfiniteTimeSpan;
						_HttpClientNoTimeout = httpClient;
					}
				}
			}
			return _HttpClientNoTimeout;
		}

		/// <summary>
		/// Assigning through the indexer means a repeated key replaces the earlier value instead of
		/// throwing.
		/// </summary>
		public void AddRequestHeader(string key, string value)
		{
			RequestHeaders[key] = value;
		}

		public void SetRequestContent(string content)
		{
			SetContent(content);
		}

		private bool _IsDisposed;
		private string _RequestUrl;
		private string _InitialUrl;
		private readonly Encoding _Encoding;
		private readonly string _RequestContentType;
		private HttpResponseMessage _ResponseMessage;

		/// <param name="readResponse">If True, reads response to memory, otherwise response should be read with GetResponseStream</param>
		/// <exception cref="HttpRequestExceptionEx"></exception>
		public async Task GetResponseAsync(bool readResponse = true)
		{
			try
			{
				SetRequestAttemptsCount(RequestAttemptsCount + 1);
				// A NoTimeout of true selects the client with an infinite timeout. Otherwise
				// requests abort after 30 seconds.
				var httpClient = NoTimeout == true ? getHttpClientNoTimeout() : getHttpClient();
				var message = createHttpRequestMessage();
				// ResponseHeadersRead returns once headers arrive and leaves the body unread for
				// GetResponseStreamAsync. ResponseContentRead buffers the whole body first.
				_ResponseMessage = await httpClient.SendAsync(message, readResponse ? HttpCompletionOption.ResponseContentRead : HttpCompletionOption.ResponseHeadersRead);
				// When the body is not read, ResponseText is left as it was. An error thrown below
				// then carries that older text or null.
				if (readResponse == true)
				{
					SetResponseText(await GetResponseText());
				}
				if (_ResponseMessage.IsSuccessStatusCode == false)
				{
					throw new HttpRequestExceptionEx(_ResponseMessage.ReasonPhrase, (int)_ResponseMessage.StatusCode, ResponseText, _ResponseMessage.Headers, _ResponseMessage.Content?.Headers) { Url = this.Url };
				}
				copyHttpHeaders();
			}
			catch(HttpRequestExceptionEx x)
			{
				// Attaches the body text under the "response.text" key so handlers of the rethrown
				// exception can see it in Data.
				if (string.IsNullOrEmpty(ResponseText) == false) x.Data["response.text"] = ResponseText;
				throw;
			}
			catch (HttpRequestException e)
			{
				// Wraps transport failures so callers only need to catch HttpRequestExceptionEx.
				throw new HttpRequestExceptionEx(e);
			}
		}

		/// <exception cref="HttpRequestExceptionEx"></exception>
		public async Task UploadAsync(Stream sourceStream, CancellationToken cancellationToken, Action<long>? progressUpdate = null)
		{
			// The source stream is closed in the finally block whether the upload succeeds, fails
			// or is cancelled.
			if (sourceStream == null) throw new ArgumentNullException(nameof(sourceStream));
			try
			{
				SetRequestAttemptsCount(RequestAttemptsCount + 1);
				var httpClient = NoTimeout == true ? getHttpClientNoTimeout() : getHttpClient();
				var message = createHttpRequestMessage(sourceStream, progressUpdate);
				// The token only covers sending and receiving headers. Reading the body below does
				// not observe it.
				_ResponseMessage = await httpClient.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
				SetResponseText(await _ResponseMessage.Content.ReadAsStringAsync());
				if (_ResponseMessage.IsSuccessStatusCode == false)
				{
					throw new HttpRequestExceptionEx(_ResponseMessage.ReasonPhrase, (int)_ResponseMessage.StatusCode, ResponseText, _ResponseMessage.Headers, _ResponseMessage.Content?.Headers);
				}
				copyHttpHeaders();
			}
			catch (HttpRequestExceptionEx x)
			{
				if (string.IsNullOrEmpty(ResponseText) == false) x.Data["response.text"] = ResponseText;
				throw;
			}
			catch (HttpRequestException e)
			{
				throw new HttpRequestExceptionEx(e);
			}
			finally
			{
				sourceStream.Close();
			}
		}

		public Task<Stream> GetResponseStreamAsync()
		{
			// Valid only after GetResponseAsync or UploadAsync has stored a response message.
			if (_ResponseMessage == null) throw new InvalidOperationException("Response is not available yet. Call GetResponse first");
			return _ResponseMessage.Content.ReadAsStreamAsync();
		}

		public bool IsResponseStatusCodeEquals(params int[] codes)
		{
			// Compares against ResponseStatusCode. That value comes from the last successful call,
			// so a failed call's status is never matched here.
			return codes.Any(x => x == (int)ResponseStatusCode);
		}

		private HttpRequestMessage createHttpRequestMessage()
		{
			// Headers are added before content, and credentials last. A Basic Authorization header
			// therefore overwrites any Authorization entry from RequestHeaders.
			var httpRequestMessage = new HttpRequestMessage(new HttpMethod(this.Method), this.Url);
			addRequestHeaders(httpRequestMessage, false);
			addRequestContent(httpRequestMessage);
			addAuthenticateHeaders(httpRequestMessage);
			return httpRequestMessage;
		}

		private HttpRequestMessage createHttpRequestMessage(Stream s, Action<long> progress)
		{
			HttpRequestMessage httpRequestMessage = new HttpRequestMessage(new HttpMethod(this.Method), this.Url);
			this.addRequestHeaders(httpRequestMessage, true);
			long totalRead = 0L;
			int blockSize = TransferBlockSize;
			// The callback adds each value it receives to totalRead and reports the running sum.
			// Values 8192 then 100 report 8192, then 8292.
			StreamContent streamContent = new StreamContent(new ProgressStream(s, x =>
			{
				totalRead += x;
				progress?.Invoke(totalRead);
			}), blockSize);
			string contentType = this.resolveRequestContentType();
			if (!string.IsNullOrEmpty(contentType))
			{
				streamContent.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
			}
			string contentRange;
			if (this.RequestHeaders.TryGetValue("Content-Range", out contentRange))
			{
				streamContent.Headers.ContentRange = ContentRangeHeaderValue.Parse(contentRange);
			}
			// Content-Length is set only for seekable streams. If Length throws, the error is
			// swallowed and the length stays unset.
			if (s.CanSeek == true)
			{
				try
				{
					streamContent.Headers.ContentLength = new long?(s.Length);
				}
				catch
				{
				}
			}
			httpRequestMessage.Content = streamContent;
			// A MultipartUploadStream is always sent with chunked transfer encoding.
			if (s is MultipartUploadStream)
			{
				httpRequestMessage.Headers.TransferEncodingChunked = new bool?(true);
			}
			this.addAuthenticateHeaders(httpRequestMessage);
			return httpRequestMessage;
		}

		private void addRequestHeaders(HttpRequestMessage httpRequestMessage, bool isSend)
		{
			foreach (KeyValuePair<string, string> keyValuePair in this.RequestHeaders)
			{
				switch (keyValuePair.Key)
				{
					// These four names are skipped because they belong on the content, not the
					// request. Content-Type and Content-Range are applied from RequestHeaders
					// where the content is built.
					case "Connection":
					case "Content-Length":
						break;
					case "Content-Type":
					case "Content-Range":
						break;
					case "User-Agent":
						httpRequestMessage.Headers.TryAddWithoutValidation("User-Agent", keyValuePair.Value);
						break;
					case "Host":
						httpRequestMessage.Headers.Host = keyValuePair.Value;
						break;
					case "Range":
						this.addRequestContentRangeHeaders(httpRequestMessage, keyValuePair.Value);
						break;
					case "Accept":
						httpRequestMessage.Headers.TryAddWithoutValidation("Accept", keyValuePair.Value);
						break;
					case "ChunkFormat":
						httpRequestMessage.Headers.TryAddWithoutValidation("ChunkFormat", keyValuePair.Value);
						break;
					// TryAddWithoutValidation's result is ignored. A name the request header
					// collection refuses, such as a content header, is silently dropped.
					default:
						httpRequestMessage.Headers.TryAddWithoutValidation(keyValuePair.Key, keyValuePair.Value);
						break;
				}
			}
		}

		private void addRequestContent(HttpRequestMessage httpRequestMessage)
		{
			string contentType = this.resolveRequestContentType();
			// A body is attached when there is text or a content type. A content type with empty
			// Content sends a zero-length body.
			if (!string.IsNullOrEmpty(this.Content) || !string.IsNullOrEmpty(contentType))
			{
				byte[] bytes = string.IsNullOrEmpty(this.Content) ? Array.Empty<byte>() : this.getEncoding().GetBytes(this.Content);
				httpRequestMessage.Content = new ByteArrayContent(bytes);
				if (!string.IsNullOrEmpty(contentType))
				{
					httpRequestMessage.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
				}
			}
		}

		private void addAuthenticateHeaders(HttpRequestMessage httpRequestMessage)
		{
			NetworkCredential? credentials = this.Credentials as NetworkCredential;
			if (credentials != null)
			{
				// Credentials become "user:password" encoded as ASCII and then Base64. For
				// example, user "a" with password "b" gives "YTpi".
				string parameter = Convert.ToBase64String(Encoding.ASCII.GetBytes(credentials.UserName + ":" + credentials.Password));
				httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Basic", parameter);
			}
		}

		private string? resolveRequestContentType()
		{
			// The content type passed to the constructor wins. Otherwise the Content-Type entry in
			// RequestHeaders is used, and without either the result is null.
			if (!string.IsNullOrEmpty(this.getRequestContentType()))
			{
				return this.getRequestContentType();
			}
			if (!this.RequestHeaders.TryGetValue("Content-Type", out string? result))
			{
				return null;
			}
			return result;
		}

		/// <summary>
		/// Uses the last two numbers split on space, equals or dash, so "bytes=0-99" and "bytes 0-99" both
		/// give 0 to 99; a malformed number throws FormatException.
		/// </summary>
		private void addRequestContentRangeHeaders(HttpRequestMessage httpRequestMessage, string rangeHeaderValue)
		{
			string[] parts = rangeHeaderValue.Split(new char[]
			{
				' ',
				'=',
				'-'
			});
			// A value with no space, equals sign or dash splits into one part, and no Range header
			// is added.
			if (parts.Length < 2)
			{
				return;
			}
			long from = long.Parse(parts[parts.Length - 2]);
			long to = long.Parse(parts[parts.Length - 1]);
			httpRequestMessage.Headers.Range = new RangeHeaderValue(new long?(from), new long?(to));
		}

		private async Task<string> GetResponseText()
		{
			try
			{
				// If decoding with the content's declared charset throws
				// InvalidOperationException, the body is re-read as a stream and decoded as UTF-8.
				return await this._ResponseMessage.Content.ReadAsStringAsync();
			}
			catch (InvalidOperationException)
			{
				using (Stream responseStream = await this._ResponseMessage.Content.ReadAsStreamAsync())
				{
					using (StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8))
					{
						return await streamReader.ReadToEndAsync();
					}
				}
			}
		}

		private void copyHttpHeaders()
		{
			this.SetResponseStatusCode(this._ResponseMessage.StatusCode);
			// A response without a Content-Length header records -1.
			this.SetResponseContentLength(this._ResponseMessage.Content.Headers.ContentLength.GetValueOrDefault(-1L));
			this.SetResponseHeaders(new WebHeaderCollection());
			// Response headers and content headers are merged into one collection. Each value of a
			// multi-valued header is added separately.
			foreach (KeyValuePair<string, IEnumerable<string>> keyValuePair in this._ResponseMessage.Headers)
			{
				foreach (string v in keyValuePair.Value)
				{
					this.ResponseHeaders.Add(keyValuePair.Key, v);
				}
			}
			foreach (KeyValuePair<string, IEnumerable<string>> keyValuePair2 in this._ResponseMessage.Content.Headers)
			{
				foreach (string v2 in keyValuePair2.Value)
				{
					this.ResponseHeaders.Add(keyValuePair2.Key, v2);
				}
			}
		}

		/// <summary>
		/// The finalizer passes false, so it never touches _ResponseMessage. A second call returns
		/// at once.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (this._IsDisposed == true) return;
			if (disposing)
			{
				this._ResponseMessage?.Dispose();
			}
			this._IsDisposed = true;
		}

		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		~HttpClient()
		{
			Dispose(false);
		}
	}
}
