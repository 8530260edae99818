/*
 * Provides the log handler for SimpleApiException. Each exception is wrapped in a private wrapper
 * whose HttpStatusCode property reads the status from the exception on every access.
 */
using BrateRel.Common.Logging;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Web.ExceptionHandlers
{
    public class SimpleApiExceptionLogHandler : BaseLogExceptionHandler<SimpleApiException>
    {

        #region Methods

        protected override IExceptionWrapper GetConcreteExceptionMetadataWrapper ( SimpleApiException exception )
        {
            return new SimpleApiExceptionWrapper ( exception );
        }

        #endregion

        #region Wrapper Classes

        /// <summary>
        /// Nothing here calls HttpStatusCode directly, so it is marked UsedImplicitly.
        /// </summary>
        private class SimpleApiExceptionWrapper : BaseExceptionWrapper<SimpleApiException>
        {
            public SimpleApiExceptionWrapper ( SimpleApiException ex ) : base ( ex )
            {
            }

            // ReSharper disable once UnusedMember.Local
            [UsedImplicitly]
            public System.Net.HttpStatusCode HttpStatusCode => WrappedException.HttpStatusCode;
        }

        #endregion
    }
}
