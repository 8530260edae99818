// Stands in for what MAUI's Android platform sets up before the app runs: a dispatcher, the named
// font sizes that XAML's FontSize="Large" reads (IFontNamedSizeService), and the
// Essentials' FileSystem, Connectivity, DeviceInfo, AppInfo, Launcher and Share (their SetCurrent and
// SetDefault seams are internal in MAUI's net10.0 build, so they are reached by reflection here; the
// launcher and the share sheet print what the device would open or share), plus the permission
// table: location granted, as by a user who said yes before, or, with --location, asked for and
// answered allow or deny.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content.PM;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AndroidHost
{
    public static class HostPlatform
    {
        /// <summary>The host's settings: the package name (it picks the App Center secret) and the device's names.</summary>
        public const string PACKAGE_NAME = "com.braterel.lanvotro.local";
        public const string APP_NAME = "LanvoTro";
        public const string APP_VERSION = "1.0.0";
        public const string DEVICE_MANUFACTURER = "AndroidHost";
        public const string DEVICE_MODEL = "stand-in";
        public const string DEVICE_VERSION = "14";

        /// <summary>Sets up the platform for DIR; LOCATION is null (granted before the run), "allow" or "deny".</summary>
        public static void Setup(string dataDirectory, string location = null)
        {
            DispatcherProvider.SetCurrent(new PlainDispatcherProvider());
            SetCurrent(typeof(FileSystem), new HostFileSystem(Path.GetFullPath(dataDirectory)));
            SetCurrent(typeof(Connectivity), new HostConnectivity());
            SetCurrent(typeof(DeviceInfo), new HostDeviceInfo());
            SetCurrent(typeof(AppInfo), new HostAppInfo());
            SetCurrent(typeof(Launcher), new HostLauncher(), "SetDefault");
            SetCurrent(typeof(Share), new HostShare(), "SetDefault");
            DependencyService.RegisterSingleton<IFontNamedSizeService>(new HostFontNamedSizes());
            PackageManager.Permissions.Clear();
            PackageManager.Answers.Clear();
            var table = location == null ? PackageManager.Permissions : PackageManager.Answers;
            var answer = location == null || location == "allow" ? Permission.Granted : Permission.Denied;
            table[Android.Manifest.Permission.AccessFineLocation] = answer;
            table[Android.Manifest.Permission.AccessCoarseLocation] = answer;
        }

        /// <summary>Prints a line of what the device shows, with the time.</summary>
        public static void Print(string text) => Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] {text}");

        private static void SetCurrent(Type essentials, object implementation, string seam = "SetCurrent") =>
            essentials.GetMethod(seam, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                      .Invoke(null, new[] { implementation });

        private sealed class HostFileSystem : IFileSystem
        {
            public HostFileSystem(string dataDirectory)
            {
                AppDataDirectory = Directory.CreateDirectory(Path.Combine(dataDirectory, "files")).FullName;
                CacheDirectory = Directory.CreateDirectory(Path.Combine(dataDirectory, "cache")).FullName;
            }

            public string CacheDirectory { get; }
            public string AppDataDirectory { get; }

            /// <summary>
            /// Reads from an Assets folder beside the program, where MAUI on Android reads the app
            /// package's assets.
            /// </summary>
            public Task<Stream> OpenAppPackageFileAsync(string filename) =>
                Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", filename)));

            public Task<bool> AppPackageFileExistsAsync(string filename) =>
                Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", filename)));
        }

        private sealed class HostConnectivity : IConnectivity
        {
            private static NetworkInterface[] Up =>
                NetworkInterface.GetAllNetworkInterfaces()
                                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                                .ToArray();

            public System.Collections.Generic.IEnumerable<ConnectionProfile> ConnectionProfiles =>
                Up.Select(n => n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ? ConnectionProfile.WiFi : ConnectionProfile.Ethernet).Distinct();

            public NetworkAccess NetworkAccess => Up.Length > 0 ? NetworkAccess.Internet : NetworkAccess.Local;

            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
        }

        private sealed class HostDeviceInfo : IDeviceInfo
        {
            public string Model => DEVICE_MODEL;
            public string Manufacturer => DEVICE_MANUFACTURER;
            public string Name => Environment.MachineName;
            public string VersionString => DEVICE_VERSION;
            public Version Version => new Version(DEVICE_VERSION + ".0");
            public DevicePlatform Platform => DevicePlatform.Android;
            public DeviceIdiom Idiom => DeviceIdiom.Phone;
            public DeviceType DeviceType => DeviceType.Virtual;
        }

        private sealed class HostAppInfo : IAppInfo
        {
            public string PackageName => PACKAGE_NAME;
            public string Name => APP_NAME;
            public string VersionString => APP_VERSION;
            public Version Version => new Version(APP_VERSION);
            public string BuildString => "1";
            /// <summary>
            /// Does nothing here; on Android MAUI opens the app's settings screen.
            /// </summary>
            public void ShowSettingsUI() { }
            /// <summary>
            /// Always Light here; on Android MAUI follows the device's night-mode setting.
            /// </summary>
            public AppTheme RequestedTheme => AppTheme.Light;
            public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
            public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
        }

        /// <summary>The named font sizes (FontSize="Large" in XAML) in Android's device-independent units.</summary>
        private sealed class HostFontNamedSizes : IFontNamedSizeService
        {
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Caption: return 12;
                    default: return 16;
                }
            }
        }

        private sealed class HostLauncher : ILauncher
        {
            /// <summary>
            /// Always true here; on Android MAUI asks the package manager whether any app can open
            /// the address.
            /// </summary>
            public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

            public Task<bool> OpenAsync(Uri uri)
            {
                Print($"launcher opens {uri}");
                return Task.FromResult(true);
            }

            public Task<bool> OpenAsync(OpenFileRequest request)
            {
                Print($"launcher opens file {request.File.FullPath} ({request.File.ContentType}, {new FileInfo(request.File.FullPath).Length} bytes)");
                return Task.FromResult(true);
            }

            public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
        }

        private sealed class HostShare : IShare
        {
            public Task RequestAsync(ShareTextRequest request)
            {
                Print($"share text \"{request.Title}\" ({request.Text.Length} characters)");
                return Task.CompletedTask;
            }

            public Task RequestAsync(ShareFileRequest request) => RequestAsync(new ShareMultipleFilesRequest(request.Title, new[] { request.File }));

            public Task RequestAsync(ShareMultipleFilesRequest request)
            {
                foreach (var file in request.Files)
                {
                    Print($"share file {file.FullPath} ({file.ContentType}, {new FileInfo(file.FullPath).Length} bytes)");
                }

                return Task.CompletedTask;
            }
        }

        /// <summary>One plain dispatcher: work runs on the caller's thread, delayed work and timers on the thread pool.</summary>
        private sealed class PlainDispatcherProvider : IDispatcherProvider, IDispatcher
        {
            public IDispatcher GetForCurrentThread() => this;

            public bool IsDispatchRequired => false;

            /// <summary>
            /// Runs the action at once on the caller's thread, with IsDispatchRequired always
            /// false. MAUI's Android dispatcher instead posts to the main looper and needs dispatch
            /// off that thread.
            /// </summary>
            public bool Dispatch(Action action)
            {
                action();
                return true;
            }

            public bool DispatchDelayed(TimeSpan delay, Action action)
            {
                // Runs the delayed action on a thread-pool thread, not on the dispatcher's thread.
                Task.Delay(delay).ContinueWith(_ => action());
                return true;
            }

            public IDispatcherTimer CreateTimer() => new PlainTimer();
        }

        private sealed class PlainTimer : IDispatcherTimer
        {
            private Timer m_Timer;

            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; }
            public bool IsRunning => m_Timer != null;
            public event EventHandler Tick;

            public void Start()
            {
                Stop();
                // Ticks on a thread-pool thread, unlike MAUI's Android dispatcher timer, which
                // ticks on the dispatcher's looper thread.
                m_Timer = new Timer(_ =>
                {
                    if (!IsRepeating)
                    {
                        Stop();
                    }

                    Tick?.Invoke(this, EventArgs.Empty);
                }, null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
            }

            public void Stop()
            {
                Interlocked.Exchange(ref m_Timer, null)?.Dispose();
            }
        }
    }
}
