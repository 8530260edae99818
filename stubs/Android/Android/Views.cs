// Stands in for Android.Views, Android.Views.InputMethods and Android.Animation: the activity's
// window, a view's window token and state animator, and the keyboard service.
using Android.Content;
using Android.OS;

namespace Android.Views
{
    public class Window : Java.Lang.Object
    {
        public bool RequestFeature(WindowFeatures featureId) => true;
    }

    public enum WindowFeatures
    {
        ActionBar = 8,
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public IBinder WindowToken => null;

        public Android.Animation.StateListAnimator StateListAnimator { get; set; }
    }
}

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => false;
    }
}

namespace Android.Animation
{
    public class StateListAnimator : Java.Lang.Object
    {
    }
}
