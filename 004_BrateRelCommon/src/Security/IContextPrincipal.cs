/*
 * Extends IPrincipal with a context's id, name and creation time, plus a settable user time zone
 * that may be null.
 */
using System;
using System.Security.Principal;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Security
{
    public interface IContextPrincipal : IPrincipal
    {
        int ContextId { get; }
        string ContextName { get; }
        DateTime ContextCreationTime { get; }
        [CanBeNull]
        TimeZoneInfo UserTimeZone { get; set; }
    }
}
