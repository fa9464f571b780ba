// Stand-in for the game's web servers: the start. Settings from environment variables: SERVER_PORT (default 8095,
// 0 picks a free one), SERVER_VERSION (default 1.0), SERVER_CLOCK_SHIFT_HOURS (default 0), SERVER_DATA_DIR (kept
// state, optional mails.json/coupons.json overriding the ones beside the binary, and files/ served at /files/<name>;
// default server-data beside it).
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace StandInServer
{
    public static class Program
    {
        static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public static void Main()
        {
            var endpoints = new Endpoints(Setting("SERVER_DATA_DIR", Path.Combine(AppContext.BaseDirectory, "server-data")),
                Setting("SERVER_VERSION", "1.0"), double.Parse(Setting("SERVER_CLOCK_SHIFT_HOURS", "0"), CultureInfo.InvariantCulture));
            var host = new HttpHost(int.Parse(Setting("SERVER_PORT", "8095")), endpoints.Handle, () => endpoints.Now);
            host.Start();
            Console.WriteLine("server stand-in listening on http://127.0.0.1:" + host.Port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
