/*
 * Provides the log handler for SelnoRixLogoutException by handing each exception to a private
 * wrapper that only calls the base constructor.
 */
using BrateRel.Common.Logging;
using BrateRel.Shared.Web.SelnoRix;

namespace BrateRel.Shared.Web.ExceptionHandlers
{
    /// <summary>
    /// Registers logging for SelnoRixLogoutException. It adds no fields beyond what the base
    /// wrapper records.
    /// </summary>
    public class SelnoRixLogoutExceptionLogHandler : BaseLogExceptionHandler<SelnoRixLogoutException>
    {

        #region Methods

        protected override IExceptionWrapper GetConcreteExceptionMetadataWrapper ( SelnoRixLogoutException exception )
        {
            return new SelnoRixLogoutExceptionWrapper ( exception );
        }

        #endregion

        #region Wrapper Classes

        /// <summary>
        /// To log extra fields, add a read-only property that forwards a value from
        /// WrappedException, as the other handlers here do.
        /// </summary>
        private class SelnoRixLogoutExceptionWrapper : BaseExceptionWrapper<SelnoRixLogoutException>
        {
            public SelnoRixLogoutExceptionWrapper ( SelnoRixLogoutException ex ) : base ( ex )
            {
            }
        }

        #endregion
    }
}
