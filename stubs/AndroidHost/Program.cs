// Stands in for Android starting the app: dotnet run --project stubs/AndroidHost -- --data DIR
//   [--user NAME --password PW] [--fix LAT,LON]... [--seconds N]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using LanvoTro.UI.Pages;
using Microsoft.Maui.Controls;

namespace AndroidHost
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            string data = null, user = null, password = null;
            var seconds = 20;
            var fixes = new List<(double Latitude, double Longitude)>();
            for (var index = 0; index + 1 < args.Length; index += 2)
            {
                var value = args[index + 1];
                switch (args[index])
                {
                    case "--data": data = value; break;
                    case "--user": user = value; break;
                    case "--password": password = value; break;
                    case "--seconds": seconds = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "--fix":
                        var parts = value.Split(',');
                        fixes.Add((double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture)));
                        break;
                    default:
                        Console.Error.WriteLine($"unknown option {args[index]}");
                        return 2;
                }
            }

            if (data == null)
            {
                Console.Error.WriteLine("usage: AndroidHost --data DIR [--user NAME --password PW] [--fix LAT,LON]... [--seconds N]");
                return 2;
            }

            var hosted = HostedApp.Start(data);
            var end = DateTime.UtcNow.AddSeconds(seconds);
            var nextFix = DateTime.UtcNow.AddSeconds(1);
            var fixIndex = 0;
            Page shown = null;
            var typed = false;
            while (DateTime.UtcNow < end)
            {
                var page = hosted.CurrentPage;
                if (!ReferenceEquals(page, shown))
                {
                    shown = page;
                    Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] page: {HostedApp.Describe(page)}");
                }

                if (page is LoginPage login && user != null && !typed)
                {
                    typed = true;
                    Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] typing {user} and the password, tapping Login");
                    hosted.SignIn(login, user, password ?? string.Empty);
                }

                // The device goes on reporting where it is: the fixes are given in turn, again and again.
                if (fixes.Count > 0 && DateTime.UtcNow >= nextFix)
                {
                    var (latitude, longitude) = fixes[fixIndex++ % fixes.Count];
                    Console.WriteLine(FormattableString.Invariant($"[{DateTime.Now:HH:mm:ss}] fix: {latitude},{longitude}"));
                    hosted.GiveFix(latitude, longitude);
                    nextFix = DateTime.UtcNow.AddSeconds(3);
                }

                Thread.Sleep(100);
            }

            var last = hosted.CurrentPage;
            if (!ReferenceEquals(last, shown))
            {
                Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] page: {HostedApp.Describe(last)}");
            }

            hosted.Stop();
            Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] stopped");
            return 0;
        }
    }
}
