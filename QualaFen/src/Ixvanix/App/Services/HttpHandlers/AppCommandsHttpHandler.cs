/*
 * Exposes two GET endpoints on the local HTTP server under the id "app": a liveness check and a
 * command that brings the app to the front. Both reply with a plain-text OK.
 */
using RalroRel.HttpServer;
using System;
using System.Threading.Tasks;
using EvtaRia.Misc;

namespace Ixvanix.App.Services.HttpHandlers
{
    /// <summary>
    /// The app as a remote-controlled surface.
    /// </summary>
    public class AppCommandsHttpHandler : IHttpController
    {
        /// <summary>
        /// A fixed id, unlike the random one that BaseHttpController assigns.
        /// </summary>
        public string HttpRequestHandlerId => "app";

        /// <summary>Liveness; it trades nothing.</summary>
        [HttpMethod("GET", "/ping")]
        public async Task Ping(HttpRequestArgs args)
        {
            args.Response.WriteString("OK", "text/plain");
            await Task.CompletedTask;
        }

        /// <summary>Brings the running app forward.</summary>
        [HttpMethod("GET", "/showwindow")]
        public async Task ShowWindow(HttpRequestArgs args)
        {
            // Runs ShowApp through GuiUtils.Invoke before the OK reply is written.
            GuiUtils.Invoke(() => GuiUtils.ShowApp(true), true);

            args.Response.WriteString("OK", "text/plain");
            await Task.CompletedTask;
        }

        /// <summary>
        /// Errors raised while handling these requests are dropped here.
        /// </summary>
        public Task LogRequestError(Exception exception)
        {
            return Task.CompletedTask;
        }
    }
}
