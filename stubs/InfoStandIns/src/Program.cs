// Console start of the stand-ins: InfoStandIns.exe COINDATAFILE [coinGeckoPort=8082] [supportPort=8083]
// prints each report received until stopped.
using System;
using System.Threading;

namespace InfoStandIns
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var coins = new CoinGeckoStandIn(args[0], args.Length > 1 ? int.Parse(args[1]) : 8082);
            var support = new SupportStandIn(args.Length > 2 ? int.Parse(args[2]) : 8083)
                          { OnReport = r => Console.WriteLine("report to " + r.Path + ": " + r.Text + (r.Log == null ? "" : "\n" + r.Log)) };
            Console.WriteLine("Coin data at " + coins.BaseUrl + " (QUALAFEN_ENDPOINT_COINGECKO=" + coins.BaseUrl + ")");
            Console.WriteLine("Support server at " + support.BaseUrl + " (QUALAFEN_ENDPOINT_SUPPORT=" + support.BaseUrl + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
