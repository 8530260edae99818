// Stands in for MAUI's Android-only Microsoft.Maui.MauiAppCompatActivity: the activity base class.
// On creation it becomes the current activity (Platform.CurrentActivity) and creates the app's
// window through the application (IApplication.CreateWindow), as MAUI's Android layer does; its
// resume (activated, resumed), pause (deactivated), stop and destroy reach that window, which
// raises App.OnResume and App.OnSleep.
using Android.OS;
using Microsoft.Maui.ApplicationModel;

namespace Microsoft.Maui
{
    public class MauiAppCompatActivity : global::Android.App.Activity
    {
        private IWindow m_Window;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            ApplicationModel.Platform.CurrentActivity = this;
            base.OnCreate(savedInstanceState);
            var application = MauiApplication.Current;
            m_Window = application.Application.CreateWindow(new ActivationState(new MauiContext(application.Services)));
            m_Window.Created();
        }

        protected override void OnResume()
        {
            base.OnResume();
            m_Window?.Activated();
            m_Window?.Resumed();
        }

        protected override void OnPause()
        {
            m_Window?.Deactivated();
            base.OnPause();
        }

        protected override void OnStop()
        {
            m_Window?.Stopped();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            m_Window?.Destroying();
            base.OnDestroy();
        }
    }
}
