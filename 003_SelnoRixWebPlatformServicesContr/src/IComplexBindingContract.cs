namespace SelnoRix.WebPlatform.Services.Contracts
{
    /// <summary>
    /// A contract whose reply status and headers are bound onto its properties
    /// (HttpStatusAttribute, HttpHeaderAttribute) after it is read.
    /// </summary>
    public interface IComplexBindingContract
    {
    }
}
