/*
 * Starts the embedded HTTP server once and records the outcome in a shared completion source.
 * EnsureAlive, exposed through a global hook, waits for that outcome and rethrows a failed start.
 * It pings the server when no request has been seen for 30 seconds and restarts it if the ping
 * fails.
 */
using System;
using System.Threading.Tasks;
using Ixvanix.App.Services.HttpHandlers;
using Ixvanix.Common.Misc;
using RalroRel;
using RalroRel.HttpServer;
using Polly;
using Polly.Retry;

public static class ServerLifecycle
{

    private static readonly TaskCompletionSource<bool> started;
    private static readonly AsyncRetryPolicy retryPolicy;

    static ServerLifecycle()
    {
        started = new TaskCompletionSource<bool>();
        // Three retries, each 100 ms after the last failure, so at most four attempts in all.
        retryPolicy = Policy.Handle<Exception>().WaitAndRetryAsync(3, attempt => TimeSpan.FromMilliseconds(100));
    }

    private static async Task EnsureAlive()
    {
        // Awaiting a faulted start rethrows its exception to every caller.
        if (started.Task.IsCompleted && started.Task.IsFaulted)
            await started.Task;
        if (!started.Task.IsCompleted)
            await started.Task;
        // Uses local time, so HttpServer.LastAccess is expected to be local too.
        if ((DateTime.Now - HttpServer.LastAccess).TotalSeconds > 30)
            await retryPolicy.ExecuteAsync(async () =>
            {
                try
                {
                    // A failed ping triggers a restart, a 500 ms wait and another ping, and the
                    // retry policy repeats this whole step.
                    await Ping();
                }
                catch
                {
                    HttpServer.Restart();
                    await Task.Delay(500);
                    await Ping();
                }
            });
    }

    public static async Task StartServer()
    {
        Global.EnsureHttpServerAlive = EnsureAlive;
        HttpServer.AddHandler(new AppCommandsHttpHandler());
        HttpServer.AddHandler(new McpHttpController());
        AutomationBridge.ConfigureResolver();
        try
        {
            await retryPolicy.ExecuteAsync(async () =>
            {
                HttpServer.Start();
                await Task.Delay(100);
                await Ping();
            });
            // Callers of EnsureAlive are released only after the server has answered a ping.
            started.SetResult(true);
            McpBridgeHost.PublishDiscovery();
        }
        catch (Exception ex)
        {
            started.SetException(ex);
            throw;
        }
    }

    private static async Task Ping()
    {
        using (var client = new HttpClient(string.Format("http://localhost:{0}/app/ping", HttpServer.Port), "GET"))
        {
            await client.GetResponseAsync(true);
            // The server is alive only when the body is exactly OK.
            if (client.ResponseText != "OK") throw new Exception("Ping failed: unexpected response");
        }
    }
}
