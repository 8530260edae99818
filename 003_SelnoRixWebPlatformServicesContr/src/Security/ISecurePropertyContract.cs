namespace SelnoRix.WebPlatform.Services.Contracts.Security
{
    /// <summary>
    /// A contract with secure properties: logs use its ToString, never its JSON.
    /// </summary>
    public interface ISecurePropertyContract
    {
    }
}
