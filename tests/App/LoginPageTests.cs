/*
 * Checks that the login page, built for a given helper result code, shows or hides its error label
 * and fills it with the matching ResCommon text. Each test gets its own temporary directory, which
 * is handed to HostPlatform.Setup before the app object is created and deleted again in Dispose.
 */
using System;
using System.IO;
using AndroidHost;
using LanvoTro.Resources.Resources;
using LanvoTro.UI;
using LanvoTro.UI.Models;
using LanvoTro.UI.Pages;
using Microsoft.Maui.Controls;
using Xunit;

namespace LanvoTro.Tests.App
{
    [Collection(AppCollection.NAME)]
    public class LoginPageTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new class instance for each test case, so every theory row starts with a
        /// fresh, empty directory.
        /// </summary>
        private readonly string m_Dir = Directory.CreateTempSubdirectory("lanvotro-page").FullName;

        public LoginPageTests()
        {
            // Points the platform set-up at this test's directory before the page or app is
            // created.
            HostPlatform.Setup(m_Dir);
            // The app's resources (App.xaml's styles) that the page's XAML reads.
            new LanvoTro.UI.App();
        }

        public void Dispose()
        {
            // The recursive delete also removes whatever the platform set-up wrote under the
            // directory.
            Directory.Delete(m_Dir, true);
        }

        [Theory]
        [InlineData(SelnoRixApiHelperResult.NoErrors, null)]
        [InlineData(SelnoRixApiHelperResult.ServerLoginSuccess, null)]
        [InlineData(SelnoRixApiHelperResult.ServerLogoutSuccess, null)]
        [InlineData(SelnoRixApiHelperResult.NoRefreshTokenPresent, null)]
        [InlineData(SelnoRixApiHelperResult.ErrorConnecting, "ErrorConnecting")]
        [InlineData(SelnoRixApiHelperResult.RefreshTokenWrong, "RefreshTokenWrong")]
        [InlineData(SelnoRixApiHelperResult.UsernamePasswordWrong, "UsernamePasswordWrong")]
        [InlineData(SelnoRixApiHelperResult.HeartbeatAuthenticationError, "HeartbeatAuthenticationError")]
        [InlineData(SelnoRixApiHelperResult.GeneralError, "GeneralError")]
        [InlineData(SelnoRixApiHelperResult.ConsumerKeysBad, "ConsumerKeysBad")]
        [InlineData(SelnoRixApiHelperResult.DeviceRegistrationWrong, "ReceivedErrorCode")]
        public void Login_page_shows_the_text_for_its_error_code(SelnoRixApiHelperResult code, string text)
        {
            var page = new LoginPage(new SelnorixApiHelper(new FakeNativeApp(), new LanvoTroSettings()), code, "jsmith");
            var label = page.FindByName<Label>("ErrorLabel");

            // Rows with a null text are codes that are not errors, such as ServerLoginSuccess, and
            // they expect the label to stay hidden.
            Assert.Equal(text != null, label.IsVisible);
            if (text != null)
            {
                // Only ReceivedErrorCode is a format string, so for DeviceRegistrationWrong the
                // expected text is that resource with the code's numeric value filled in. The
                // other rows look up the resource whose name equals the text.
                var expected = text == nameof(ResCommon.ReceivedErrorCode)
                    ? string.Format(ResCommon.ReceivedErrorCode, (int)code)
                    : ResCommon.ResourceManager.GetString(text);
                Assert.Equal(expected, label.Text);
            }
        }
    }
}
