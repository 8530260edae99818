// Stands in for MAUI's Android-only Microsoft.Maui.MauiAppCompatActivity: the activity base class;
// on creation it becomes the current activity (Platform.CurrentActivity).
using Android.OS;
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.Maui
{
    public class MauiAppCompatActivity : global::Android.App.Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            ApplicationModel.Platform.CurrentActivity = this;
            base.OnCreate(savedInstanceState);
        }
    }
}
