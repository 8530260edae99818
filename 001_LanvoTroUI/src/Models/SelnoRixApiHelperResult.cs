/*
 * Result codes for the API helper: three success values, then specific failure kinds, ending with
 * GeneralError.
 */
namespace LanvoTro.UI.Models
{
    public enum SelnoRixApiHelperResult
    {
        NoErrors,
        ServerLoginSuccess,
        ServerLogoutSuccess,

        NoRefreshTokenPresent,
        UsernamePasswordWrong,
        RefreshTokenWrong,
        DeviceRegistrationWrong,
        ErrorConnecting,
        ConsumerKeysBad,
        UserNotPermitted,
        HeartbeatAuthenticationError,
        GeneralError
    }
}
