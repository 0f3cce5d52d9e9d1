// Shared base of the stand-ins here: an HttpListener on 127.0.0.1 (a free port when 0 is given) that hands each
// request to Answer and writes the JSON it returns.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace InfoStandIns
{
    public abstract class StandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public string BaseUrl { get; }

        protected StandInServer(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            // Requests are taken and answered one at a time in this single loop, so a slow Answer
            // holds up every other request.
            Task.Run(async () =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); } catch { return; }
                    var body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    int status;
                    string json;
                    try { (status, json) = Answer(context.Request, body); }
                    catch (Exception e) { (status, json) = (400, "{\"error\":" + Newtonsoft.Json.JsonConvert.ToString(e.Message) + "}"); }
                    var bytes = Encoding.UTF8.GetBytes(json);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        protected abstract (int Status, string Json) Answer(HttpListenerRequest request, string body);

        public void Dispose() => _listener.Close();
    }
}
