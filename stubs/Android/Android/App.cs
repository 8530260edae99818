// Stands in for Android.App: the application, activity and service base classes with the members
// the app calls and overrides, the manifest attributes, notifications (printed as the shade shows
// them), and Instrumentation, through
// which the host program drives the lifecycle (Android calls the protected lifecycle methods itself).
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        public Application()
        {
            Context = this;
        }

        /// <summary>
        /// The application context: the last application created.
        /// </summary>
        public static Android.Content.Context Context { get; private set; }

        public virtual void OnCreate()
        {
        }
    }

    public class Activity : Android.Content.Context
    {
        public Window Window { get; } = new Window();

        /// <summary>
        /// Always null in this stub; on Android it is the view that holds focus, if there is one.
        /// </summary>
        public View CurrentFocus => null;

        public void SetTheme(int resid)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>
        /// The activity that StartActivityForResult starts (the file chooser), as its answer to the
        /// intent; the host program sets it. Unset, the request is cancelled.
        /// </summary>
        public static Func<Intent, (Result ResultCode, Intent Data)> ActivityForResult { get; set; }

        /// <summary>
        /// In this stub the result comes back at once, inside this call, from ActivityForResult. On
        /// Android, OnActivityResult runs later, after the started activity finishes.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            var (resultCode, data) = ActivityForResult?.Invoke(intent) ?? (Result.Canceled, null);
            OnActivityResult(requestCode, resultCode, data);
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        internal void PerformStart() => OnStart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
    }

    public abstract class Service : Android.Content.Context
    {
        public virtual void OnCreate()
        {
        }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.Sticky;
        }

        public abstract IBinder OnBind(Intent intent);

        public virtual bool OnUnbind(Intent intent)
        {
            return false;
        }

        public virtual void OnRebind(Intent intent)
        {
        }

        public virtual void OnDestroy()
        {
        }

        public void StartForeground(int id, Notification notification)
        {
            NotificationManager.Show(id, notification);
        }

        public void StartForeground(int id, Notification notification, ForegroundService foregroundServiceType)
        {
            NotificationManager.Show(id, notification);
        }

        /// <summary>
        /// Does nothing in this stub. On Android the service leaves the foreground, and with Remove
        /// its notification goes.
        /// </summary>
        public void StopForeground(StopForegroundFlags flags)
        {
        }

        /// <summary>
        /// In this stub OnDestroy runs at once, even while connections are still bound. On Android
        /// a bound service is not destroyed until its last client unbinds.
        /// </summary>
        public void StopSelf()
        {
            lock (s_RunningServices)
            {
                if (!s_RunningServices.TryGetValue(GetType(), out var running) || running != this)
                {
                    return;
                }

                s_RunningServices.Remove(GetType());
            }

            OnDestroy();
        }
    }

    /// <summary>
    /// Calls the lifecycle methods as Android does; the host program uses it.
    /// </summary>
    public class Instrumentation
    {
        public void CallApplicationOnCreate(Application app) => app.OnCreate();
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.PerformCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.PerformStart();
        public void CallActivityOnResume(Activity activity) => activity.PerformResume();
        public void CallActivityOnPause(Activity activity) => activity.PerformPause();
        public void CallActivityOnStop(Activity activity) => activity.PerformStop();
        public void CallActivityOnDestroy(Activity activity) => activity.PerformDestroy();
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    public enum StartCommandResult
    {
        NotSticky = 2,
        Sticky = 1,
    }

    public enum StopForegroundFlags
    {
        Remove = 1,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public enum NotificationImportance
    {
        Default = 3,
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title { get; set; }
        internal string Text { get; set; }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }
    }

    /// <summary>
    /// The notification shade: a notification shown under a new id is printed once, with its title
    /// and text; an update under the same id is not printed again until the notifications go.
    /// </summary>
    public class NotificationManager : Java.Lang.Object
    {
        private static readonly System.Collections.Generic.HashSet<int> s_Shown = new System.Collections.Generic.HashSet<int>();

        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        /// <summary>
        /// Clears every shown notification, not only this channel's as Android does, since
        /// notifications in this stub carry no channel.
        /// </summary>
        public void DeleteNotificationChannel(string channelId)
        {
            CancelAll();
        }

        public void Notify(int id, Notification notification)
        {
            Show(id, notification);
        }

        public void CancelAll()
        {
            lock (s_Shown)
            {
                s_Shown.Clear();
            }
        }

        internal static void Show(int id, Notification notification)
        {
            lock (s_Shown)
            {
                if (s_Shown.Add(id))
                {
                    Console.WriteLine($"[{DateTime.Now:HH:mm:ss}] notification: {notification.Title}: {notification.Text}");
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
    }
}
