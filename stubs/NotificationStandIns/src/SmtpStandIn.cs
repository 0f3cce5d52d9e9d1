// Stands in for the SMTP server that alert e-mails go to (the host and port of the e-mail settings,
// sent by Ixvanix.Common.Helpers.EmailHelper). Plain SMTP on 127.0.0.1, no TLS or AUTH; records
// every message it receives, with the body decoded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace NotificationStandIns
{
    public sealed class SmtpStandIn : IDisposable
    {
        public sealed class Mail
        {
            public string From, Data, Subject, Body;
            public List<string> To = new List<string>();
        }

        private readonly TcpListener _listener;
        public List<Mail> Received { get; } = new List<Mail>();
        public Action<Mail> OnMail;
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public SmtpStandIn(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = await _listener.AcceptTcpClientAsync(); } catch { return; }
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.UTF8);
                var writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\r\n", AutoFlush = true };
                writer.WriteLine("220 127.0.0.1 SMTP stand-in");
                var mail = new Mail();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    switch ((line.Length > 4 ? line.Substring(0, 4) : line).ToUpperInvariant())
                    {
                        case "EHLO": case "HELO": writer.WriteLine("250 127.0.0.1"); break;
                        case "MAIL": mail = new Mail { From = Address(line) }; writer.WriteLine("250 OK"); break;
                        // RCPT and DATA are accepted with no MAIL before them, where SMTP answers
                        // 503 for a bad sequence of commands; the address goes into whatever Mail
                        // is current.
                        case "RCPT": mail.To.Add(Address(line)); writer.WriteLine("250 OK"); break;
                        case "DATA":
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            var data = new StringBuilder();
                            // If the connection closes before the lone "." line, the partial
                            // message is still parsed and recorded, whereas SMTP accepts a message
                            // only after the end of data.
                            while ((line = reader.ReadLine()) != null && line != ".")
                                data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                            mail.Data = data.ToString();
                            Parse(mail);
                            lock (Received) Received.Add(mail);
                            OnMail?.Invoke(mail);
                            // The Mail is not replaced after DATA, unlike SMTP, where a finished
                            // DATA ends the transaction, so a later RCPT without a new MAIL is
                            // added to the mail already recorded.
                            writer.WriteLine("250 OK queued");
                            break;
                        case "RSET": mail = new Mail(); writer.WriteLine("250 OK"); break;
                        case "NOOP": writer.WriteLine("250 OK"); break;
                        case "QUIT": writer.WriteLine("221 Bye"); return;
                        default: writer.WriteLine("502 Command not implemented"); break;
                    }
                }
            }
        }

        private static string Address(string line)
        {
            var m = Regex.Match(line, "<([^>]*)>");
            return m.Success ? m.Groups[1].Value : line.Substring(line.IndexOf(':') + 1).Trim();
        }

        /// <summary>Reads Subject and the single-part body (7bit, base64 or quoted-printable).</summary>
        private static void Parse(Mail mail)
        {
            var split = mail.Data.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            var headers = split < 0 ? mail.Data : Regex.Replace(mail.Data.Substring(0, split), "\r\n[ \t]+", " ");
            var body = split < 0 ? "" : mail.Data.Substring(split + 4);
            string Header(string name) => Regex.Match(headers, "^" + name + ":[ \t]*(.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Groups[1].Value.Trim();
            var charset = Regex.Match(Header("Content-Type"), "charset=\"?([^\";]+)", RegexOptions.IgnoreCase).Groups[1].Value;
            var encoding = string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
            mail.Subject = Regex.Replace(Header("Subject"), @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", m => Encoding.GetEncoding(m.Groups[1].Value)
                .GetString(m.Groups[2].Value.ToUpperInvariant() == "B" ? Convert.FromBase64String(m.Groups[3].Value) : QuotedPrintable(m.Groups[3].Value.Replace('_', ' '))));
            switch (Header("Content-Transfer-Encoding").ToLowerInvariant())
            {
                case "base64": mail.Body = encoding.GetString(Convert.FromBase64String(Regex.Replace(body, @"\s", ""))); break;
                case "quoted-printable": mail.Body = encoding.GetString(QuotedPrintable(Regex.Replace(body, "=\r\n", ""))); break;
                default: mail.Body = body; break;
            }
        }

        private static byte[] QuotedPrintable(string s)
        {
            var bytes = new List<byte>();
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '=' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.AddRange(Encoding.UTF8.GetBytes(s[i].ToString()));
            }
            return bytes.ToArray();
        }

        public void Dispose() => _listener.Stop();
    }
}
