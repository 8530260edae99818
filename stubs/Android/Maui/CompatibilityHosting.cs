// Stands in for Microsoft.Maui.Controls.Compatibility's UseMauiCompatibility() (the package is not
// served): it registers the Xamarin.Forms renderers on a device; here it returns the builder.
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui.Controls.Compatibility.Hosting
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder) => builder;
    }
}
