/*
 * Detects whether an exception, or anything it wraps, reports HTTP 412 Precondition Failed.
 */
namespace BrateRel.Shared.Web
{
    using System;
    using System.Net;
    using BrateRel.Shared.Core;
    using BrateRel.Shared.Core.Attributes;

    using System.Linq;

    public static class ApiResponseExceptionExtensions
    {
        public static bool IsPreconditionFailedException([CanBeNull]this Exception ex)
        {
            // Walks the InnerException chain; a SimpleApiException with another status does not
            // stop the walk, and its inner exception is checked next.
            for (var e = ex; e != null; e = e.InnerException)
            {
                var prex = e as SimpleApiException;
                if (prex != null)
                {
                    if (prex.HttpStatusCode == HttpStatusCode.PreconditionFailed)
                    {
                        return true;
                    }
                    continue;
                }

                var aggrEx = e as AggregateException;
                if (aggrEx != null && aggrEx.InnerExceptions.GetSafeCount() > 0)
                {
                    // Each inner exception of an aggregate is checked recursively along its own
                    // chain, so nested aggregates are covered too.
                    if (aggrEx.InnerExceptions.Any(IsPreconditionFailedException))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
