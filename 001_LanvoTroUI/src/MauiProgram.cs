using LanvoTro.UI.Platforms.Android;
using Microsoft.Maui.Controls.Compatibility.Hosting;

namespace LanvoTro.UI
{
    public static class MauiProgram
    {
        public static Microsoft.Maui.Hosting.MauiApp CreateMauiApp()
        {
            var builder = Microsoft.Maui.Hosting.MauiApp.CreateBuilder()
                .UseMauiApp<App>()
                .UseMauiCompatibility()
                .ConfigureFonts(fonts => {
                    fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                    fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                })
                .ConfigureMauiHandlers(handlers => {
#if ANDROID
                    handlers.AddHandler(typeof(Button), typeof(NoShadowButtonHandler));
#endif
                });

            return builder.Build();
        }
    }
}
