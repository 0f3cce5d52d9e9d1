// Stands in for the support server that issue reports are posted to (QUALAFEN_ENDPOINT_SUPPORT points the program
// here). Records every JSON body posted to it with its path; a report's base64 log is kept decoded.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace InfoStandIns
{
    public sealed class SupportStandIn : StandInServer
    {
        public sealed class Report
        {
            public string Path, Text, Email, Log;
            public JObject Body;
        }

        public List<Report> Received { get; } = new List<Report>();
        public Action<Report> OnReport;

        public SupportStandIn(int port = 0) : base(port)
        {
        }

        protected override (int, string) Answer(HttpListenerRequest request, string body)
        {
            if (request.HttpMethod != "POST")
                return (405, "{\"error\":\"POST only\"}");
            var json = JObject.Parse(body);
            var log = (string)json["Log"];
            var report = new Report
            {
                Path = request.Url.AbsolutePath, Body = json, Text = (string)json["Text"], Email = (string)json["Email"],
                Log = string.IsNullOrEmpty(log) ? log : Encoding.UTF8.GetString(Convert.FromBase64String(log))
            };
            int id;
            lock (Received) { Received.Add(report); id = Received.Count; }
            OnReport?.Invoke(report);
            return (200, "{\"id\":" + id + "}");
        }
    }
}
