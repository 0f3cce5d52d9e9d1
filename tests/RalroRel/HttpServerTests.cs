/*
 * Runs the embedded HTTP server end to end. A controller registered on the static HttpServer
 * exposes attribute-routed methods under a URL prefix made from its handler id, and Send issues
 * real requests through HttpClient. The single test checks that bound path variables, query
 * variables, headers and body reach the matching method, and that wildcard routes match several
 * segments. It also checks that unmatched paths give 404, that a throwing handler fails the
 * request and reaches LogRequestError, and that Restart keeps the same port and routes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RalroRel;
using RalroRel.HttpServer;
using Xunit;

namespace QualaFen.Tests.RalroRel
{
    public class HttpServerTests
    {
        private class EchoController : IHttpController
        {
            /// <summary>
            /// The random six-hex-character suffix gives each instance its own id, so its routes
            /// sit under a separate prefix on the shared static server.
            /// </summary>
            public string HttpRequestHandlerId { get; } = "echo" + Guid.NewGuid().ToString("N").Substring(0, 6);
            public Exception Logged;

            /// <summary>
            /// {chartId} binds one path segment into BoundVariables, and Path as seen here excludes
            /// the handler-id prefix, as the expected "/c42/history" shows.
            /// </summary>
            [HttpMethod("POST", "/{chartId}/history")]
            public Task History(HttpRequestArgs args)
            {
                // First throws when no X-Token header is present; Send adds one to every request.
                var token = args.Request.Headers.First(h => h.Key == "X-Token").Value;
                args.Response.Headers.Add(new HttpHeader("X-Echo", token));
                args.Response.WriteString(args.Request.BoundVariables["chartId"] + "|" + args.Request.QueryVariables["from"] + "|"
                    + args.Request.Path + "|" + args.Request.GetContentBody(), "text/plain");
                return Task.CompletedTask;
            }

            /// <summary>
            /// The trailing * matches more than one segment, so "/file/a/b.js" reaches this method
            /// with that whole path.
            /// </summary>
            [HttpMethod("GET", "/file/*")]
            public Task File(HttpRequestArgs args)
            {
                args.Response.WriteString(args.Request.Path, "text/plain");
                return Task.CompletedTask;
            }

            [HttpMethod("GET", "/fail")]
            public Task Fail(HttpRequestArgs args) => throw new InvalidOperationException("boom");

            /// <summary>
            /// The test reads Logged after "/fail" to confirm the thrown exception was handed here.
            /// </summary>
            public Task LogRequestError(Exception exception)
            {
                Logged = exception;
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Every request carries X-Token "t1". The client is returned so its ResponseText and
        /// ResponseHeaders can be read, and a failing status surfaces as HttpRequestExceptionEx.
        /// </summary>
        private static async Task<HttpClient> Send(string url, string method = "GET", string body = null)
        {
            var client = body == null ? new HttpClient(url, method) : new HttpClient(url, method, body, "text/plain");
            client.AddRequestHeader("X-Token", "t1");
            await client.GetResponseAsync(true);
            return client;
        }

        [Fact]
        public async Task RoutesBoundQueryHeadersAndBodyToTheMatchingMethod()
        {
            var controller = new EchoController();
            HttpServer.AddHandler(controller);
            HttpServer.Start();
            var baseUrl = HttpServer.Url + "/" + controller.HttpRequestHandlerId;

            var client = await Send(baseUrl + "/c42/history?from=17", "POST", "payload");
            Assert.Equal("c42|17|/c42/history|payload", client.ResponseText);
            Assert.Equal("t1", client.ResponseHeaders["X-Echo"]);
            Assert.Equal("/file/a/b.js", (await Send(baseUrl + "/file/a/b.js")).ResponseText);

            // No route matches this path, so the server answers 404.
            var notFound = await Assert.ThrowsAsync<HttpRequestExceptionEx>(() => Send(baseUrl + "/nothing/here"));
            Assert.Equal(404, notFound.Code);
            await Assert.ThrowsAsync<HttpRequestExceptionEx>(() => Send(baseUrl + "/fail"));
            Assert.Equal("boom", controller.Logged.Message);

            var port = HttpServer.Port;
            // Restarting keeps the port, and the handler added before it still answers.
            HttpServer.Restart();
            Assert.Equal(port, HttpServer.Port);
            Assert.Equal("/file/x", (await Send(baseUrl + "/file/x")).ResponseText);
        }
    }
}
