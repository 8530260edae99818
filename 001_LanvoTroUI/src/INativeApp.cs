/*
 * Declares read-only access to a mobile registration contract and a log file path.
 */
using SelnoRix.WebPlatform.Services.Contracts.Registration;

namespace LanvoTro.UI
{
    public interface INativeApp
    {
        SelnoRixMobileRegistrationContract MobileRegistrationContract { get; }
        string LogFilePath { get; }
    }
}
