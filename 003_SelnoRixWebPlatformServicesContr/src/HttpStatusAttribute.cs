using System;

using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace SelnoRix.WebPlatform.Services.Contracts
{
    /// <summary>
    /// This attribute is only used for standard service response wrappers (contracts).
    /// It indicates the property is the HTTP status code.
    /// </summary>
    /// <seealso cref="System.Attribute" />
    [AttributeUsage(AttributeTargets.Property)]
    public class HttpStatusAttribute : Attribute
    {
    }
}
