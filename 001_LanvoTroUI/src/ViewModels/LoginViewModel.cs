/*
 * Backs the login screen: it holds the username, password and a busy flag for binding, and exposes
 * commands that route through private events to handlers for login, password reset, log sharing
 * and a hidden debug toggle. Login calls the API helper and records the outcome with AppCenter
 * Analytics. It then clears the busy flag and hands the result to the App to present the main
 * page. Three background taps within two seconds toggle the page's debug area.
 */
namespace LanvoTro.UI.ViewModels;

using System.Collections.Generic;
using System.Windows.Input;
using LanvoTro.UI.Models;
using LanvoTro.UI.Pages;
using BrateRel.Shared.Core;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;

public class LoginViewModel : BaseViewModel
{
    private readonly SelnorixApiHelper m_SelnoRixApiHelper;
    private string m_Username;
    private string m_Password;
    private bool m_IsBusy;

    private readonly LoginPage m_LoginPage;

    private ICommand m_LoginCommand;
    private ICommand m_LearnMoreCommand;
    private ICommand m_ForgotPasswordCommand;
    private ICommand m_BackgroundTapCommand;
    private ICommand m_ShareLogFileCommand;

    private event EventHandler LoginEventHandler;
    private event EventHandler OpenForgotPasswordPageHandler;
    private event EventHandler SendLogFileEventHandler;

    private int m_NumberOfTaps;
    private const int NUMBER_OF_SECONDS_FOR_TAPS = 2;
    private const int NUMBER_OF_TAPS_FOR_DEBUG_AREA = 3;

    public LoginViewModel(LoginPage page, SelnorixApiHelper selnoRixApiHelper, string username)
    {
        m_SelnoRixApiHelper = selnoRixApiHelper;
        m_LoginPage = page;
        // An explicit username wins; otherwise the last logged-in user from settings is used, and
        // if that is null too the username stays unset.
        if (username != null)
        {
            Username = username;
        }
        else
        {
            var tempUsername = App.Settings.LastLoggedInUser;
            if (tempUsername != null)
                Username = tempUsername;
        }

        // The commands only raise these events, so each handler runs through the subscription
        // wired here.
        LoginEventHandler += OnLogin;
        SendLogFileEventHandler += OnShareLogFile;
        OpenForgotPasswordPageHandler += OnOpenForgotPasswordPage;
    }

    /// <summary>
    ///  Test accessing resx from code behind
    /// </summary>
    public string PasswordPlaceholder => LanvoTro.Resources.Resources.ResCommon.Password;
    public string UsernamePlaceholder => LanvoTro.Resources.Resources.ResCommon.Username;
    public string LoginText => LanvoTro.Resources.Resources.ResCommon.Login;
    public string LearnMoreText => LanvoTro.Resources.Resources.ResCommon.LearnMore;
    public string ForgotPasswordText => LanvoTro.Resources.Resources.ResCommon.ForgotPassword;

    public string Password
    {
        get => m_Password;
        set
        {
            if (m_Password != value)
            {
                m_Password = value;
                RaisePropertyChanged();
            }
        }
    }

    public string Username
    {
        get => m_Username;
        set
        {
            if (m_Username != value)
            {
                m_Username = value;
                RaisePropertyChanged();
            }
        }
    }

    public bool IsBusy
    {
        get => m_IsBusy;
        set
        {
            if (m_IsBusy != value)
            {
                m_IsBusy = value;
                RaisePropertyChanged();
            }
        }
    }

    public ICommand DoLogin
    {
        get
        {
            // The command is created on first read and reused afterwards, so bindings get the same
            // instance each time.
            m_LoginCommand = m_LoginCommand ?? new Command(() => {
                LoginEventHandler?.Invoke(this, EventArgs.Empty);
            });
            return m_LoginCommand;
        }
    }

    public ICommand LearnMore
    {
        get
        {
            m_LearnMoreCommand = m_LearnMoreCommand ?? new Command(async () => {
                // The busy flag stays set while the external page is being opened and is cleared
                // once OpenAsync completes.
                IsBusy = true;
                await Launcher.OpenAsync("https://learnmore.example");
                IsBusy = false;
            });
            return m_LearnMoreCommand;
        }
    }

    public ICommand OpenForgotPasswordPage
    {
        get
        {
            m_ForgotPasswordCommand = m_ForgotPasswordCommand ?? new Command(() => {
                OpenForgotPasswordPageHandler?.Invoke(this, EventArgs.Empty);
            });
            return m_ForgotPasswordCommand;
        }
    }

    private async void OnLogin(object sender, EventArgs args)
    {
        // The keyboard is hidden and any previous error is cleared before the server call is
        // awaited, so the busy indicator shows over a clean form.
        HideKeyboard();
        IsBusy = true;
        m_LoginPage.HideErrorMessage();

        var usernameUsedForLogin = Username; // just so we have it.  Password gets cleared after page is dismissed.
        var result = await m_SelnoRixApiHelper.LoginToSelnoRix(Username, Password);

        // Only ServerLoginSuccess counts as success; every other result value is reported as a
        // failure event.
        var sucessfulHttpLogin = (result == SelnoRixApiHelperResult.ServerLoginSuccess);

        // The refresh token itself is not sent: the property is "present" when settings hold a
        // non-empty token, else an empty string.
        Dictionary<string, string> properties = new Dictionary<string, string>() {
            { "UserName", usernameUsedForLogin },
            { "ErrorCode", result.ToString() },
            { "RefreshToken", string.IsNullOrEmpty(App.Settings.RefreshToken) ? "" : "present" }
        };

        Analytics.TrackEvent(sucessfulHttpLogin ? "LoginFromLoginPageSuccess" : "LoginFromLoginPageFailure", properties);

        // The busy flag is cleared before the main page is presented, and PresentMainPage receives
        // the success flag and the result in both outcomes.
        IsBusy = false;

        ((App)Application.Current).PresentMainPage(sucessfulHttpLogin, result, usernameUsedForLogin);
    }

    void HideKeyboard()
    {
        // Uses the Android input method service; if no view has focus, the token is null and is
        // passed on as is.
        var inputMethodManager = MauiApplication.Current.GetSystemService(Android.Content.Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
        if (inputMethodManager != null)
        {
            var token = Platform.CurrentActivity?.CurrentFocus?.WindowToken;
            inputMethodManager.HideSoftInputFromWindow(token, 0);
        }
    }

    private async void OnOpenForgotPasswordPage(object sender, EventArgs args)
    {
        IsBusy = true;
        await Launcher.OpenAsync("https://account.example/Account/ResetPassword");
        IsBusy = false;
    }

    public ICommand CrashTheApp
    {
        get
        {
            // Unlike the other commands, this one is not cached and is built anew on every read.
            return new Command(() => {
                Guard.Fail("CrashTheAppButton pressed");
            });
        }
    }

    public ICommand ShareLogFile
    {
        get
        {
            m_ShareLogFileCommand = m_ShareLogFileCommand ?? new Command(() => {
                SendLogFileEventHandler?.Invoke(this, EventArgs.Empty);
            });
            return m_ShareLogFileCommand;
        }
    }

    private async void OnShareLogFile(object sender, EventArgs args)
    {
        await ((App)Application.Current).ShareLogFile();
    }

    public ICommand BackgroundTapCommand
    {
        get
        {
            // Uses the Action<object> overload, so the handler receives the command parameter,
            // which it ignores.
            m_BackgroundTapCommand = m_BackgroundTapCommand ?? new Command(OnBackgroundTapped);
            return m_BackgroundTapCommand;
        }
    }

    private void OnBackgroundTapped(object sender)
    {
        // Start timer after first tap
        if (m_NumberOfTaps == 0)
        {
            s_Log.DebugFormat($"Image tapped first time, starting timer");
            IDispatcherTimer timer = Application.Current.Dispatcher.CreateTimer();
            timer.Interval = TimeSpan.FromSeconds(NUMBER_OF_SECONDS_FOR_TAPS);
            timer.IsRepeating = false;
            timer.Tick += (s, e) => TapTimerHandler();
            timer.Start();
        }
        m_NumberOfTaps++;
    }

    /// <summary>
    /// Countdown based on timer.Interval
    /// </summary>
    bool TapTimerHandler()
    {
        // For example, taps at 0, 0.5 and 1.2 seconds give a count of 3 when the two-second timer
        // ticks, so the area toggles; two taps do not. In both cases the count resets, so the next
        // tap starts a new window.
        if (m_NumberOfTaps >= NUMBER_OF_TAPS_FOR_DEBUG_AREA)
        {
            s_Log.DebugFormat($"{m_NumberOfTaps} taps received in {NUMBER_OF_SECONDS_FOR_TAPS} seconds, toggling debug area");
            m_LoginPage.ToggleDebugArea();
        }
        m_NumberOfTaps = 0;
        return false;
    }

    static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(LoginViewModel));
}
