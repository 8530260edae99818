using System;

namespace SelnoRix.WebPlatform.Services.Contracts
{
    /// <summary>
    /// This attribute is used to tell Swashbuckle to not include show the operation(s) of a contract property
    /// in the Swagger documentation.
    /// </summary>
    /// <seealso cref="System.Attribute" />
    [AttributeUsage(
        AttributeTargets.Field | AttributeTargets.Property)]
    public class ExcludeFromSwaggerAttribute : Attribute
    {
    }
}
