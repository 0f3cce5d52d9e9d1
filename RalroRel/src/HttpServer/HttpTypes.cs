/*
 * Types a controller uses when HttpServer calls it. HttpRequest wraps the listener's request with
 * the path below the handler id, the values bound from {name} parts, and the headers. HttpResponse
 * keeps headers and body in memory until the server copies them onto the real response after the
 * handler returns. MimeTypes maps an extension or file name to a content type.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace RalroRel.HttpServer
{
	/// <summary>A handler registered on <see cref="HttpServer"/> under its id.</summary>
	public interface IHttpController
	{
		/// <summary>
		/// Compared with the first path segment by plain string equality, so case matters.
		/// </summary>
		string HttpRequestHandlerId { get; }

		/// <summary>
		/// Receives the handler's exception before the server answers 500.
		/// </summary>
		Task LogRequestError(Exception exception);
	}

	/// <summary>Marks a handler method: the verb and a template with {name} parts and a trailing /*.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class HttpMethodAttribute : Attribute
	{
		public HttpMethodAttribute(string verb, string template)
		{
			Verb = verb;
			Template = template;
		}

		public string Verb { get; }

		public string Template { get; }
	}

	public class HttpHeader
	{
		public HttpHeader(string key, string value)
		{
			Key = key;
			Value = value;
		}

		public string Key { get; protected set; }

		public string Value { get; protected set; }
	}

	public class HttpRangeHeader : HttpHeader
	{
		/// <summary>
		/// For example, (0, 499, 1000) gives the value "bytes 0-499/1000". Name reads and writes
		/// the same Key.
		/// </summary>
		public HttpRangeHeader(long from, long to, long size) : base("Range", "bytes " + from + "-" + to + "/" + size)
		{
		}

		public string Name
		{
			get => Key;
			set => Key = value;
		}
	}

	public class HttpRequestArgs
	{
		public HttpRequestArgs(HttpRequest request, HttpResponse response)
		{
			Request = request;
			Response = response;
		}

		public HttpRequest Request { get; }

		public HttpResponse Response { get; }
	}

	public class HttpRequest
	{
		private readonly HttpListenerRequest _request;
		private string _body;

		public HttpRequest(HttpListenerRequest request, string path, IDictionary<string, string> bound)
		{
			_request = request;
			Path = path;
			QueryVariables = request.QueryString;
			BoundVariables = new NameValueCollection();
			// Copied into a NameValueCollection so bound values read like query values; a missing
			// name gives null.
			foreach (var pair in bound) BoundVariables[pair.Key] = pair.Value;
			Headers = request.Headers.AllKeys.Select(k => new HttpHeader(k, request.Headers[k])).ToList();
		}

		/// <summary>The path below the handler's id, without the query.</summary>
		public string Path { get; }

		public NameValueCollection QueryVariables { get; }

		public NameValueCollection BoundVariables { get; }

		public IEnumerable<HttpHeader> Headers { get; }

		public string GetContentBody()
		{
			// Read once and cached, because the input stream can't be read twice. Without a body
			// the result stays null.
			if (_body == null && _request.HasEntityBody)
				using (var reader = new StreamReader(_request.InputStream, _request.ContentEncoding ?? Encoding.UTF8))
					_body = reader.ReadToEnd();
			return _body;
		}
	}

	public class HttpResponse
	{
		private readonly MemoryStream _body = new MemoryStream();

		public List<HttpHeader> Headers { get; } = new List<HttpHeader>();

		/// <summary>Copies the stream from its current position; the caller keeps ownership of it.</summary>
		public void Write(Stream stream)
		{
			stream.CopyTo(_body);
		}

		public void WriteString(string text, string contentType)
		{
			// Each call adds another Content-Type header, and CopyTo applies them in order, so the
			// last one wins. The text is appended to the body as UTF-8, with null written as
			// nothing.
			Headers.Add(new HttpHeader("Content-Type", contentType));
			var bytes = Encoding.UTF8.GetBytes(text ?? "");
			_body.Write(bytes, 0, bytes.Length);
		}

		internal void CopyTo(HttpListenerResponse response)
		{
			foreach (var header in Headers)
			{
				// Content-Type goes to the typed property. Any Content-Length header is dropped,
				// because the length is set from the buffered body below. A later header with the
				// same key replaces an earlier one.
				if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) response.ContentType = header.Value;
				else if (!header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) response.Headers[header.Key] = header.Value;
			}
			response.ContentLength64 = _body.Length;
			// Writes leave the position at the end, so without this rewind nothing would be
			// copied.
			_body.Position = 0;
			_body.CopyTo(response.OutputStream);
		}
	}

	public static class MimeTypes
	{
		private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ ".html", "text/html" }, { ".htm", "text/html" }, { ".js", "application/javascript" }, { ".css", "text/css" },
			{ ".json", "application/json" }, { ".txt", "text/plain" }, { ".xml", "text/xml" }, { ".svg", "image/svg+xml" },
			{ ".png", "image/png" }, { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".gif", "image/gif" },
			{ ".ico", "image/x-icon" }, { ".woff", "font/woff" }, { ".woff2", "font/woff2" }, { ".ttf", "font/ttf" },
			{ ".map", "application/json" }
		};

		/// <summary>The MIME type of an extension (".png"), or of a file name's extension.</summary>
		public static string GetMimeType(string extension)
		{
			// A leading dot marks a bare extension; otherwise the name's extension is taken. For
			// example, "logo.PNG" gives ".PNG", which matches image/png ignoring case. Null, no
			// extension or an unknown one give application/octet-stream.
			var ext = extension == null ? "" : extension.StartsWith(".") ? extension : System.IO.Path.GetExtension(extension);
			return Types.TryGetValue(ext, out var type) ? type : "application/octet-stream";
		}

		public static string GetMimeByExtension(string extensionOrFileName) => GetMimeType(extensionOrFileName);

		public static string GetHttpMimeType(this string extension) => GetMimeType(extension);
	}
}
