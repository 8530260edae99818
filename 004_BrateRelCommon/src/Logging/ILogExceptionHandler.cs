/*
 * Pairs an exception type with a formatter that produces metadata text for logging.
 */
using System;

namespace BrateRel.Common.Logging
{
    public interface ILogExceptionHandler
    {
        Type GetExceptionType();

        string GetExceptionMetadataString(Exception ex);

    }
}
