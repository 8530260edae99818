// Stands in for Microsoft.AppCenter.Crashes.Crashes (App Center SDK, not served): the app only names
// the service when it starts App Center, so the type has no members.
namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
