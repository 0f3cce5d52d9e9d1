/*
 * Routes each request by its first path segment to the registered controller with that id. It then
 * uses reflection to pick that controller's public method whose HttpMethodAttribute matches. Start
 * binds the last used port or a free one, and Listen starts an HttpListener plus an accept loop
 * that runs each request on its own task. The handler list, listener and port are shared static
 * state, guarded by Sync.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;

namespace RalroRel.HttpServer
{
	/// <summary>
	/// The local HTTP server: listens on localhost only, on a free port, and hands a request to
	/// <c>Url/&lt;handlerId&gt;/&lt;path&gt;</c> to the registered handler's method whose
	/// <see cref="HttpMethodAttribute"/> matches the verb and the path.
	/// </summary>
	public static class HttpServer
	{
		private static readonly object Sync = new object();
		private static readonly List<IHttpController> Handlers = new List<IHttpController>();
		private static HttpListener _listener;

		public static int? Port { get; private set; }

		public static string Url => Port.HasValue ? "http://localhost:" + Port.Value : null;

		public static DateTime LastAccess { get; private set; } = DateTime.Now;

		public static void AddHandler(IHttpController handler)
		{
			lock (Sync) Handlers.Add(handler);
		}

		public static void Start()
		{
			lock (Sync)
			{
				if (_listener != null && _listener.IsListening) return;
				// After Restart the old port is tried first, so Url stays the same. If it can no
				// longer be bound, one fresh free port is tried, and a second failure propagates.
				var port = Port ?? FreePort();
				try { Listen(port); }
				catch (HttpListenerException) { Listen(FreePort()); }
			}
		}

		public static void Restart()
		{
			lock (Sync)
			{
				try { _listener?.Close(); } catch (ObjectDisposedException) { }
				_listener = null;
			}
			Start();
		}

		private static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private static void Listen(int port)
		{
			var listener = new HttpListener();
			listener.Prefixes.Add("http://localhost:" + port + "/");
			listener.Start();
			_listener = listener;
			Port = port;
			LastAccess = DateTime.Now;
			Task.Run(() => Accept(listener));
		}

		private static async Task Accept(HttpListener listener)
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync().ConfigureAwait(false); }
				catch (Exception) { return; }
				var _ = Task.Run(() => Handle(context));
			}
		}

		private static async Task Handle(HttpListenerContext context)
		{
			LastAccess = DateTime.Now;
			var response = context.Response;
			try
			{
				// For /abc/items/5 the split gives "" and "abc/items/5", so id is "abc" and path
				// is "/items/5". A bare / gives an empty id and an empty path.
				var segments = context.Request.Url.AbsolutePath.Split(new[] { '/' }, 2, StringSplitOptions.None);
				var id = segments.Length > 1 ? segments[1].Split('/')[0] : "";
				var path = segments.Length > 1 ? segments[1].Substring(id.Length) : "";
				IHttpController handler;
				// When two controllers share an id, the one added last wins.
				lock (Sync) handler = Handlers.LastOrDefault(h => h.HttpRequestHandlerId == id);
				var bound = new Dictionary<string, string>();
				var method = handler == null ? null : FindMethod(handler, context.Request.HttpMethod, path, bound);
				if (method == null)
				{
					response.StatusCode = 404;
					return;
				}

				var args = new HttpRequestArgs(new HttpRequest(context.Request, path, bound), new HttpResponse());
				try
				{
					// The method must take one HttpRequestArgs and return Task. A throw inside it
					// arrives as TargetInvocationException, which is unwrapped before logging.
					await ((Task)method.Invoke(handler, new object[] { args })).ConfigureAwait(false);
				}
				catch (Exception ex)
				{
					await handler.LogRequestError(ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex).ConfigureAwait(false);
					response.StatusCode = 500;
					return;
				}
				args.Response.CopyTo(response);
			}
			catch (Exception)
			{
				response.StatusCode = 500;
			}
			finally
			{
				try { response.Close(); } catch (Exception) { }
			}
		}

		private static MethodInfo FindMethod(IHttpController handler, string verb, string path, Dictionary<string, string> bound)
		{
			// Templates with fewer { and * are tried first. For the same verb, items/new is
			// therefore tried before items/{id}, and the stable sort keeps declaration order among
			// ties.
			var candidates = handler.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Select(m => new { Method = m, Attribute = m.GetCustomAttribute<HttpMethodAttribute>() })
				.Where(x => x.Attribute != null && string.Equals(x.Attribute.Verb, verb, StringComparison.OrdinalIgnoreCase))
				.OrderBy(x => x.Attribute.Template.Count(c => c == '{' || c == '*'));
			foreach (var candidate in candidates)
			{
				// Cleared for each candidate, so values bound by a failed partial match don't
				// carry over.
				bound.Clear();
				if (Matches(candidate.Attribute.Template, path, bound)) return candidate.Method;
			}
			return null;
		}

		private static bool Matches(string template, string path, Dictionary<string, string> bound)
		{
			var parts = template.Trim('/').Split('/');
			var segments = path.Trim('/').Split('/');
			for (var i = 0; i < parts.Length; i++)
			{
				if (parts[i] == "*") return i < segments.Length && segments[i].Length > 0;
				if (i >= segments.Length) return false;
				if (parts[i].StartsWith("{") && parts[i].EndsWith("}"))
					bound[parts[i].Substring(1, parts[i].Length - 2)] = Uri.UnescapeDataString(segments[i]);
				else if (!string.Equals(parts[i], segments[i], StringComparison.OrdinalIgnoreCase)) return false;
			}
			// Without a *, segment counts must be equal. A {name} takes its segment URL-unescaped,
			// and literal parts compare ignoring case.
			return parts.Length == segments.Length;
		}
	}
}
