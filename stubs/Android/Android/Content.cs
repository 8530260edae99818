// Stands in for Android.Content: the context (system services, permission checks, assets, and the
// service start and bind steps Android performs), the app's resources, intents, clip data and service connections.
// Started and bound services live in one table per process, as on Android: StartService and
// BindService create the service (OnCreate) if it is not running; StartService then calls
// OnStartCommand; BindService takes the service's binder (OnBind) and hands it to the connection
// (OnServiceConnected); UnbindService calls OnUnbind; Service.StopSelf calls OnDestroy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string LocationService = "location";
        public const string NotificationService = "notification";

        internal static readonly Dictionary<Type, Android.App.Service> s_RunningServices = new Dictionary<Type, Android.App.Service>();
        private static readonly Dictionary<IServiceConnection, Intent> s_Bindings = new Dictionary<IServiceConnection, Intent>();
        private static int s_StartId;

        /// <summary>
        /// The package name from the app's manifest; the host program sets it.
        /// </summary>
        public string PackageName { get; set; }

        public Context ApplicationContext => Android.App.Application.Context;

        public Resources Resources { get; } = new Resources();

        public AssetManager Assets { get; } = new AssetManager();

        public PackageManager PackageManager { get; } = new PackageManager();

        public Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case LocationService:
                    return new Android.Locations.LocationManager();
                case NotificationService:
                    return new Android.App.NotificationManager();
                case InputMethodService:
                    return new Android.Views.InputMethods.InputMethodManager();
                default:
                    return null;
            }
        }

        public Permission CheckSelfPermission(string permission)
        {
            return PackageManager.CheckPermission(permission);
        }

        public ComponentName StartService(Intent service)
        {
            var running = GetOrCreateService(service);
            running.OnStartCommand(service, 0, System.Threading.Interlocked.Increment(ref s_StartId));
            return new ComponentName(PackageName, service.ServiceType.FullName);
        }

        public ComponentName StartForegroundService(Intent service)
        {
            return StartService(service);
        }

        public bool BindService(Intent service, IServiceConnection conn, Bind flags)
        {
            var running = GetOrCreateService(service);
            var binder = running.OnBind(service);
            lock (s_Bindings)
            {
                s_Bindings[conn] = service;
            }

            conn.OnServiceConnected(new ComponentName(PackageName, service.ServiceType.FullName), binder);
            return true;
        }

        public void UnbindService(IServiceConnection conn)
        {
            Intent service;
            lock (s_Bindings)
            {
                if (!s_Bindings.Remove(conn, out service))
                {
                    throw new Java.Lang.IllegalArgumentException();
                }
            }

            Android.App.Service running;
            lock (s_RunningServices)
            {
                s_RunningServices.TryGetValue(service.ServiceType, out running);
            }

            running?.OnUnbind(service);
        }

        private static Android.App.Service GetOrCreateService(Intent service)
        {
            lock (s_RunningServices)
            {
                if (!s_RunningServices.TryGetValue(service.ServiceType, out var running))
                {
                    running = (Android.App.Service)Activator.CreateInstance(service.ServiceType);
                    s_RunningServices[service.ServiceType] = running;
                    running.OnCreate();
                }

                return running;
            }
        }
    }

    /// <summary>An intent keeps what is put in it: action, type, extras, categories, data, clip data.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraLocalOnly = "android.intent.extra.LOCAL_ONLY";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            ServiceType = type;
        }

        internal Type ServiceType { get; }

        public string Action { get; }

        public string Type { get; private set; }

        public IDictionary<string, bool> Extras { get; } = new Dictionary<string, bool>();

        public ICollection<string> Categories { get; } = new List<string>();

        public ClipData ClipData { get; set; }

        public Android.Net.Uri Data { get; set; }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent PutExtra(string name, bool value)
        {
            Extras[name] = value;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }
    }

    public class ClipData : Java.Lang.Object
    {
        private readonly List<Item> m_Items = new List<Item>();

        public int ItemCount => m_Items.Count;

        public static ClipData NewRawUri(string label, Android.Net.Uri uri)
        {
            var clipData = new ClipData();
            clipData.m_Items.Add(new Item { Uri = uri });
            return clipData;
        }

        public Item GetItemAt(int index) => m_Items[index];

        public class Item : Java.Lang.Object
        {
            public Android.Net.Uri Uri { get; set; }
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }

    public interface IServiceConnection
    {
        void OnServiceConnected(ComponentName name, IBinder service);

        void OnServiceDisconnected(ComponentName name);
    }

    [Flags]
    public enum Bind
    {
        None = 0,
        AutoCreate = 1,
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024,
    }

    [Flags]
    public enum ForegroundService
    {
        TypeLocation = 8,
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureCamera = "android.hardware.camera";

        /// <summary>
        /// The permission table: what the user has granted. The host program sets it; a permission
        /// not in it is denied.
        /// </summary>
        public static IDictionary<string, Permission> Permissions { get; } = new System.Collections.Concurrent.ConcurrentDictionary<string, Permission>();

        /// <summary>
        /// How the user answers a request for a permission; the host program sets it. A request for
        /// a permission not in it is answered with the permission table as it stands.
        /// </summary>
        public static IDictionary<string, Permission> Answers { get; } = new System.Collections.Concurrent.ConcurrentDictionary<string, Permission>();

        public bool HasSystemFeature(string featureName) => false;

        internal Permission CheckPermission(string permission)
        {
            return Permissions.TryGetValue(permission, out var granted) ? granted : Permission.Denied;
        }
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// The app's resources: a string id's name comes from the app's Resource.String (the designer
    /// class), its text from the app's strings.xml, copied to Resources/values beside the program.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        public string GetString(int id)
        {
            var name = typeof(_Microsoft.Android.Resource.Designer.ResourceConstant.String).GetFields()
                                                                                         .First(f => (int)f.GetRawConstantValue() == id).Name;
            var strings = XDocument.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml"));
            return strings.Root.Elements("string").First(e => (string)e.Attribute("name") == name).Value;
        }
    }

    /// <summary>
    /// Reads the app's assets from the Assets folder beside the program (Platforms/Android/Assets,
    /// copied to the output).
    /// </summary>
    public class AssetManager : Java.Lang.Object
    {
        public System.IO.Stream Open(string fileName)
        {
            return System.IO.File.OpenRead(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", fileName));
        }
    }
}
