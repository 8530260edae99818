using BrateRel.Shared.Core;

namespace BrateRel.Common.Model.DealerServices
{
    /// <summary>
    /// A dealer's address.
    /// </summary>
    public class AddressBasicData : BaseModel
    {
    }
}
