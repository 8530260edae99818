using System;

namespace SelnoRix.WebPlatform.Services.Contracts
{
    /// <summary>
    /// This attribute is used to indicate that this contract property is to be securely delivered
    /// to the service if possible.
    /// </summary>
    /// <seealso cref="System.Attribute" />
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SecureContractPropertyAttribute : Attribute
    {
    }
}
