// Stands in for AndroidX.Core (Xamarin.AndroidX.Core): permission checks and requests, and the
// notification builder. A permission request is answered from the host program's permission table
// (Android.Content.PM.PackageManager.Permissions) through the activity's OnRequestPermissionsResult.
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return context.CheckSelfPermission(permission);
        }
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var grantResults = permissions.Select(activity.CheckSelfPermission).ToArray();
            activity.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

    public class NotificationCompat
    {
        public const int PriorityDefault = 0;

        public class Builder
        {
            public Builder(Context context, string channelId)
            {
            }

            public Builder SetSmallIcon(int icon) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetStyle(Style style) => this;
            public Builder SetContentTitle(string title) => this;
            public Builder SetContentText(string text) => this;
            public Builder SetPriority(int pri) => this;
            public Notification Build() => new Notification();
        }

        public abstract class Style
        {
        }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(string cs) => this;
        }
    }
}
