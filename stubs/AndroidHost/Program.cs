// Stands in for Android starting the app: dotnet run --project stubs/AndroidHost -- --data DIR
//   [--user NAME --password PW] [--fix LAT,LON]... [--location allow|deny] [--do ACTION]... [--seconds N]
// The actions (HostedApp.DoAsync) run in order, two seconds apart, once the first page after start-up
// shows (after sign-in when --user is given). A crash of the app is printed and ends the run with 1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
            string data = null, user = null, password = null, location = null;
            var actions = new List<string>();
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
                    case "--location" when value == "allow" || value == "deny": location = value; break;
                    case "--do" when HostedApp.ActionNames.Contains(value.Split(':')[0]): actions.Add(value); break;
                    case "--do":
                        Console.Error.WriteLine($"unknown action {value}");
                        return 2;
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
                Console.Error.WriteLine("usage: AndroidHost --data DIR [--user NAME --password PW] [--fix LAT,LON]... [--location allow|deny] [--do ACTION]... [--seconds N]");
                return 2;
            }

            AppDomain.CurrentDomain.UnhandledException += (sender, e) => Crash(e.ExceptionObject);
            var hosted = HostedApp.Start(data, location);
            var end = DateTime.UtcNow.AddSeconds(seconds);
            var nextFix = DateTime.UtcNow.AddSeconds(1);
            var fixIndex = 0;
            Page signInPage = null;
            var typed = false;
            Task acting = null;
            while (DateTime.UtcNow < end)
            {
                var page = hosted.CurrentPage;
                if (page is LoginPage login && user != null && !typed)
                {
                    typed = true;
                    signInPage = login;
                    HostPlatform.Print($"typing {user} and the password, tapping Login");
                    hosted.SignIn(login, user, password ?? string.Empty);
                }

                if (acting == null && page != null && !(page is LoginWaitPage) && (user == null || (typed && !ReferenceEquals(page, signInPage))))
                {
                    acting = ActAsync(hosted, actions);
                }

                // The device goes on reporting where it is: the fixes are given in turn, again and again.
                if (fixes.Count > 0 && DateTime.UtcNow >= nextFix)
                {
                    var (latitude, longitude) = fixes[fixIndex++ % fixes.Count];
                    HostPlatform.Print(FormattableString.Invariant($"fix: {latitude},{longitude}"));
                    hosted.GiveFix(latitude, longitude);
                    nextFix = DateTime.UtcNow.AddSeconds(3);
                }

                Thread.Sleep(100);
            }

            hosted.Stop();
            HostPlatform.Print("stopped");
            return 0;
        }

        private static async Task ActAsync(HostedApp hosted, List<string> actions)
        {
            foreach (var action in actions)
            {
                await Task.Delay(2000);
                try
                {
                    await hosted.DoAsync(action);
                }
                catch (TimeoutException e)
                {
                    HostPlatform.Print($"cannot do {action}: {e.Message}");
                }
                catch (Exception e)
                {
                    Crash(e);
                }
            }
        }

        /// <summary>As Android ends a crashed app: the exception is printed and the run ends with 1.</summary>
        private static void Crash(object exception)
        {
            HostPlatform.Print($"crash: {exception}");
            Environment.Exit(1);
        }
    }
}
