namespace LanvoTro.UI.Models
{
    /// <summary>
    /// Login state used by the API layer; LanvoTroSettings implements it with locked fields.
    /// </summary>
    public interface ISelnoRixApiSettings
    {
        bool IsLoggedIn { get; set; }
        string LoggedInUser { get; set; }
        string RefreshToken { get; set; }
    }
}
