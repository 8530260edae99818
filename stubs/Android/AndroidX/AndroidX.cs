// Stands in for AndroidX.Core (Xamarin.AndroidX.Core): permission checks and requests, and the
// notification builder. A permission request is answered as the host program's answer table says
// (Android.Content.PM.PackageManager.Answers), which the permission table then keeps, through the
// activity's OnRequestPermissionsResult.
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
            foreach (var permission in permissions.Where(PackageManager.Answers.ContainsKey))
            {
                PackageManager.Permissions[permission] = PackageManager.Answers[permission];
            }

            var grantResults = permissions.Select(activity.CheckSelfPermission).ToArray();
            activity.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

    public class NotificationCompat
    {
        public const int PriorityDefault = 0;

        /// <summary>Keeps the title and text it is given (a big text stands for the text when none is set).</summary>
        public class Builder
        {
            private string m_Title;
            private string m_Text;
            private Style m_Style;

            public Builder(Context context, string channelId)
            {
            }

            public Builder SetSmallIcon(int icon) => this;
            public Builder SetOngoing(bool ongoing) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetStyle(Style style) { m_Style = style; return this; }
            public Builder SetContentTitle(string title) { m_Title = title; return this; }
            public Builder SetContentText(string text) { m_Text = text; return this; }
            public Builder SetPriority(int pri) => this;
            public Notification Build() => new Notification { Title = m_Title, Text = m_Text ?? (m_Style as BigTextStyle)?.Text };
        }

        public abstract class Style
        {
        }

        public class BigTextStyle : Style
        {
            internal string Text { get; private set; }

            public BigTextStyle BigText(string cs) { Text = cs; return this; }
        }
    }
}
