/*
 * Provides the log handler for FatalBindingException by wrapping each exception in a wrapper that
 * declares no properties of its own.
 */
using BrateRel.Common.Logging;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Web.ExceptionHandlers
{
    public class FatalBindingExceptionLogHandler : BaseLogExceptionHandler<FatalBindingException>
    {

        #region Methods

        protected override IExceptionWrapper GetConcreteExceptionMetadataWrapper ( FatalBindingException exception )
        {
            return new FatalBindingExceptionWrapper( exception );
        }

        #endregion

        #region Wrapper Classes

        /// <summary>
        /// To log extra fields, add read-only properties that forward from WrappedException, as the
        /// other handlers here do.
        /// </summary>
        private class FatalBindingExceptionWrapper : BaseExceptionWrapper<FatalBindingException>
        {
            public FatalBindingExceptionWrapper ( FatalBindingException ex ) : base ( ex )
            {
            }
        }

        #endregion
    }
}
