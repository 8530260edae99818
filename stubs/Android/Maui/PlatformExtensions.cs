// Stands in for the Android-only member Microsoft.Maui.ApplicationModel.Platform.CurrentActivity:
// MAUI's net10.0 build has the Platform class but not this member, so a C# 14 static extension
// member supplies it.
using global::Android.App;

namespace Microsoft.Maui.ApplicationModel
{
    public static class PlatformExtensions
    {
        private static Activity s_CurrentActivity;

        extension(Platform)
        {
            public static Activity CurrentActivity
            {
                get => s_CurrentActivity;
                set => s_CurrentActivity = value;
            }
        }
    }
}
