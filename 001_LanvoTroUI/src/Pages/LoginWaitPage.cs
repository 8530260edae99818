/*
 * A page built from compiled XAML that sets its logo's image source in code.
 */
using Microsoft.Maui.Controls.Xaml;

namespace LanvoTro.UI.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LoginWaitPage : ContentPage
{
    public LoginWaitPage()
    {
        InitializeComponent();
        // This must follow InitializeComponent, which creates LogoControl.
        LogoControl.Source = "selnorix_logo";
    }
}
