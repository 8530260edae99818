/*
 * Provides the log handler for SelnoRixErrorResponseException. The override wraps each exception
 * in a private wrapper with a single property, StatusCode, which reads the status straight from
 * the wrapped exception on every access.
 */
using BrateRel.Common.Logging;
using BrateRel.Shared.Core.Attributes;
using BrateRel.Shared.Web.SelnoRix;

namespace BrateRel.Shared.Web.ExceptionHandlers
{
    /// <summary>
    /// Adds the HTTP status code of an SelnoRixErrorResponseException to its log entry.
    /// </summary>
    public class SelnoRixErrorResponseExceptionLogHandler : BaseLogExceptionHandler<SelnoRixErrorResponseException>
    {

        #region Methods

        /// <summary>
        /// Builds a new wrapper on every call and holds no state between calls.
        /// </summary>
        protected override IExceptionWrapper GetConcreteExceptionMetadataWrapper ( SelnoRixErrorResponseException exception )
        {
            return new SelnoRixErrorResponseExceptionWrapper ( exception );
        }

        #endregion

        #region Wrapper Classes

        /// <summary>
        /// Nothing in this code calls StatusCode directly, so it is marked UsedImplicitly.
        /// </summary>
        private class SelnoRixErrorResponseExceptionWrapper : BaseExceptionWrapper<SelnoRixErrorResponseException>
        {
            public SelnoRixErrorResponseExceptionWrapper ( SelnoRixErrorResponseException ex ) : base ( ex )
            {
            }

            // ReSharper disable once UnusedMember.Local
            [UsedImplicitly]
            public System.Net.HttpStatusCode StatusCode => WrappedException.StatusCode;
        }

        #endregion
    }
}
