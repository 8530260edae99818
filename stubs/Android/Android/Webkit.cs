// Stands in for Android.Webkit (the platform web view: its settings, chrome client and address),
// Android.Net.Uri and Android.Util.Log. The web view itself is the device's browser; nothing here renders a page.
using Android.Content;

namespace Android.Webkit
{
    public class WebView : Android.Views.View
    {
        public WebView(Context context)
            : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public string Url { get; set; }

        /// <summary>
        /// Does nothing in this stub; on Android it turns on remote debugging of web contents in
        /// the app's web views.
        /// </summary>
        public static void SetWebContentsDebuggingEnabled(bool enabled)
        {
        }

        public WebChromeClient WebChromeClient { get; private set; }

        public void SetWebChromeClient(WebChromeClient client)
        {
            WebChromeClient = client;
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
        }

        public virtual void OnPermissionRequest(PermissionRequest request)
        {
        }

        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            return false;
        }

        public abstract class FileChooserParams : Java.Lang.Object
        {
            public abstract Intent CreateIntent();
        }
    }

    public class GeolocationPermissions : Java.Lang.Object
    {
        public interface ICallback
        {
            void Invoke(string origin, bool allow, bool retain);
        }
    }

    public abstract class PermissionRequest : Java.Lang.Object
    {
        public const string ResourceAudioCapture = "android.webkit.resource.AUDIO_CAPTURE";
        public const string ResourceVideoCapture = "android.webkit.resource.VIDEO_CAPTURE";

        public abstract string[] GetResources();

        public abstract void Grant(string[] resources);

        public abstract void Deny();
    }

    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string m_Text;

        private Uri(string text)
        {
            m_Text = text;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public override string ToString() => m_Text;
    }
}

namespace Android.Util
{
    public static class Log
    {
        /// <summary>
        /// Writes nothing and returns 0 in this stub, unlike Android, which writes the message to
        /// the log and returns the number of bytes written.
        /// </summary>
        public static int Debug(string tag, string msg) => 0;
    }
}
