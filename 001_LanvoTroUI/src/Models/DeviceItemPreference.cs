// ReSharper disable once CheckNamespace

namespace LanvoTro.UI.Models
{
    /// <summary>
    /// Declares no members beyond what BaseModel provides.
    /// </summary>
    public class DeviceItemPreference : BaseModel
    {
        
    }
}
