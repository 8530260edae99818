/*
 * Supplies the collection of ILogExceptionHandler instances that logging code can use.
 */
using System.Collections.Generic;

namespace BrateRel.Common.Logging
{
    public interface ILogExceptionHandlerProvider
    {
        IEnumerable<ILogExceptionHandler> GetLogExceptionHandlers();
    }
}
