// Console start of the notification stand-ins (SMTP server, Telegram Bot API):
//   NotificationStandIns.exe [smtpPort=2525] [telegramPort=8081]
// prints each message received until stopped.
using System;
using System.Threading;

namespace NotificationStandIns
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var smtp = new SmtpStandIn(args.Length > 0 ? int.Parse(args[0]) : 2525)
                       { OnMail = m => Console.WriteLine("mail to " + string.Join(", ", m.To) + ": " + m.Subject + "\n" + m.Body) };
            var telegram = new TelegramStandIn(args.Length > 1 ? int.Parse(args[1]) : 8081)
                           { OnMessage = m => Console.WriteLine("telegram to " + m.ChatId + ": " + m.Text) };
            Console.WriteLine("SMTP on 127.0.0.1:" + smtp.Port + " (e-mail settings: provider Custom, host 127.0.0.1, SSL off)");
            Console.WriteLine("Telegram Bot API at " + telegram.BaseUrl + " (QUALAFEN_ENDPOINT_TELEGRAM=" + telegram.BaseUrl + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
