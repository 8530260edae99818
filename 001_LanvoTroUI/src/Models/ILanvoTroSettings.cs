using System;

namespace LanvoTro.UI.Models
{
    /// <summary>
    /// In LanvoTroSettings, LastLoggedInUser also updates whenever LoggedInUser gets a non-null
    /// value.
    /// </summary>
    public interface ILanvoTroSettings : ISelnoRixApiSettings
    {
        Guid DeviceId { get; set; }
        string LastLoggedInUser { get; set; }
    }
}
