using Android.Animation;
using Microsoft.Maui;
using Microsoft.Maui.Handlers;

namespace LanvoTro.UI.Platforms.Android
{
    public class NoShadowButtonHandler : ButtonHandler
    {
        public NoShadowButtonHandler()
            : base()
        {
            // Mapper is shared by all buttons. Each construction appends the mapping again, and it
            // affects every button.
            ButtonHandler.Mapper.AppendToMapping("RemoveShadowCustomisation", (handler, button) => 
            {
                // remove the state animator to get rid of the elevation shadow shown from pressed
                ((global::Android.Views.View)handler.PlatformView).StateListAnimator = null;
            });
        }
    }
}
