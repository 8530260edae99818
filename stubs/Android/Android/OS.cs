// Stands in for Android.OS: bundles, binders, the main looper and the API level codes.
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public class Binder : Java.Lang.Object, IBinder
    {
    }

    public class Looper : Java.Lang.Object
    {
        public static Looper MainLooper { get; } = new Looper();
    }

    public enum BuildVersionCodes
    {
        Q = 29,
        Tiramisu = 33,
    }
}
