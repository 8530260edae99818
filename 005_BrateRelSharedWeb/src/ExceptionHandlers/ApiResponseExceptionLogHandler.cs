/*
 * Supplies the log handler for ApiResponseException. The override wraps each exception in a
 * private wrapper, and each wrapper property reads one value straight from WrappedException. These
 * are expression-bodied properties, so every read returns the exception's current value rather
 * than a copy taken when the wrapper was built.
 */
using BrateRel.Common.Logging;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Web.ExceptionHandlers
{
    /// <summary>
    /// Adds the HTTP status, OAuth2 error code, SelnoRix error code and both error contracts of an
    /// ApiResponseException to its log entry.
    /// </summary>
    public class ApiResponseExceptionLogHandler : BaseLogExceptionHandler<ApiResponseException>
    {

        #region Methods

        /// <summary>
        /// Builds a new wrapper on every call and keeps no state between calls.
        /// </summary>
        protected override IExceptionWrapper GetConcreteExceptionMetadataWrapper ( ApiResponseException exception )
        {
            return new ApiResponseExceptionWrapper ( exception );
        }

        #endregion

        #region Wrapper Classes

        /// <summary>
        /// To log a further field, add another read-only property that forwards from
        /// WrappedException.
        /// </summary>
        private class ApiResponseExceptionWrapper : BaseExceptionWrapper<ApiResponseException>
        {
            public ApiResponseExceptionWrapper ( ApiResponseException ex ) : base ( ex )
            {
            }

            // ReSharper disable UnusedMember.Local
            [UsedImplicitly]
            public System.Net.HttpStatusCode HttpStatusCode => WrappedException.HttpStatusCode;

            /// <summary>
            /// Uses global:: so the name resolves from the root, not from the
            /// BrateRel.Shared.Web.SelnoRix namespace.
            /// </summary>
            [UsedImplicitly]
            public global::SelnoRix.WebPlatform.Services.Contracts.Errors.OAuthTwoErrorCode ErrorCode => WrappedException.ErrorCode;

            [UsedImplicitly]
            public string SelnoRixErrorCode => WrappedException.SelnoRixErrorCode;

            [UsedImplicitly]
            public global::SelnoRix.WebPlatform.Services.Contracts.Errors.ErrorContract ErrorContract => WrappedException.ErrorContract;

            [UsedImplicitly]
            public global::SelnoRix.WebPlatform.Services.Contracts.BaseContract RawErrorContract => WrappedException.RawErrorContract;
            // ReSharper restore UnusedMember.Local
        }

        #endregion
    }
}
