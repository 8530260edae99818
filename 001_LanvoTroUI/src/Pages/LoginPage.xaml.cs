/*
 * Shows the login screen and turns a result code from an earlier sign-in attempt into a visible
 * error message. The constructor creates a LoginViewModel with the page, the API helper and an
 * optional username, binds it, then hands the code to SetErrorLabel. SetErrorLabel either leaves
 * the red ErrorLabel hidden or passes a message to ShowErrorMessage, which callers can also use
 * together with HideErrorMessage. ToggleDebugArea flips two debug buttons.
 */
using log4net;
using LanvoTro.Resources.Resources;
using LanvoTro.UI.Models;
using LanvoTro.UI.ViewModels;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace LanvoTro.UI.Pages;

public partial class LoginPage : ContentPage
{
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(LoginPage));

    public LoginPage(SelnorixApiHelper selnorixApiHelper, SelnoRixApiHelperResult errorCode = SelnoRixApiHelperResult.ServerLoginSuccess, string username = null)
    {
      s_Log.Debug("Creating LoginPage");
      var viewModel = new LoginViewModel(this, selnorixApiHelper, username);

      // The XAML-named controls such as ErrorLabel and LogoControl are only set after this call,
      // so the lines below must come after it.
      InitializeComponent();

      LogoControl.Source = "selnorix_logo";

      BindingContext = viewModel;

      ErrorLabel.IsVisible = false;
      // With the default code ServerLoginSuccess the label stays hidden.
      SetErrorLabel(errorCode);
    }

    private void SetErrorLabel(SelnoRixApiHelperResult errorCode)
    {
      // No error, so just return
      if ((SelnoRixApiHelperResult.NoErrors == errorCode) ||
         (SelnoRixApiHelperResult.ServerLoginSuccess == errorCode) ||
         (SelnoRixApiHelperResult.NoRefreshTokenPresent == errorCode) ||
         (SelnoRixApiHelperResult.ServerLogoutSuccess == errorCode))
      {
        return;
      }

      // Default message to the code
      var displayMessage = string.Format(ResCommon.ReceivedErrorCode, (long)errorCode);
      switch (errorCode)
      {
        case SelnoRixApiHelperResult.ErrorConnecting:
          displayMessage = ResCommon.ErrorConnecting;
          break;
        case SelnoRixApiHelperResult.RefreshTokenWrong:
          displayMessage = ResCommon.RefreshTokenWrong;
          break;
        case SelnoRixApiHelperResult.UsernamePasswordWrong:
          displayMessage = ResCommon.UsernamePasswordWrong;
          break;
        case SelnoRixApiHelperResult.HeartbeatAuthenticationError:
          displayMessage = ResCommon.HeartbeatAuthenticationError;
          break;
        case SelnoRixApiHelperResult.GeneralError:
          displayMessage = ResCommon.GeneralError;
          break;
        case SelnoRixApiHelperResult.ConsumerKeysBad:
          displayMessage = ResCommon.ConsumerKeysBad;
          break;
      }

      ShowErrorMessage(displayMessage);
    }

    public void ShowErrorMessage(string errorMessage)
    {
      ErrorLabel.TextColor = Color.FromRgb(255, 0, 0);
      ErrorLabel.Text = errorMessage;
      ErrorLabel.IsVisible = true;
    }

    public void HideErrorMessage()
    {
      ErrorLabel.IsVisible = false;
    }

    protected override bool OnBackButtonPressed()
    {
      // Returning true marks the back press as handled, so the page is not popped.
      return true; // Prevent navigation back on Android
    }

    public void ToggleDebugArea()
    {
      // Toggle the flag (true -> false, false -> true)
      ShareLogFileButton.IsVisible =  !ShareLogFileButton.IsVisible;
      CrashTheAppButton.IsVisible = !CrashTheAppButton.IsVisible;
    }
  }
