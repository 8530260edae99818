/*
 * Overrides GetConcreteExceptionMetadataWrapper from BaseLogExceptionHandler, so a
 * BrateRelException gets a wrapper exposing its error code and a string form of its additional
 * information.
 */
using BrateRel.Common.Logging;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;
using Newtonsoft.Json;

namespace BrateRel.Common.Exceptions
{
    /// <summary>
    /// Supplies log metadata specific to BrateRelException through a wrapper.
    /// </summary>
    public class BrateRelExceptionLogHandler : BaseLogExceptionHandler<BrateRelException>
    {
        protected override IExceptionWrapper GetConcreteExceptionMetadataWrapper(BrateRelException exception)
        {
            return new BrateRelExceptionWrapper(exception);
        }

        private class BrateRelExceptionWrapper : BaseExceptionWrapper<BrateRelException>
        {
            public BrateRelExceptionWrapper(BrateRelException ex) : base (ex)
            {
                // The payload is turned into a string once, when the wrapper is built. Null
                // becomes the marker {NULL}, a BaseModel uses its own ToString, and a string is
                // kept as is. Anything else goes through ToLogString.
                var additionalInfo = ex.AdditionalErrorInformation;

                if (additionalInfo == null)
                {
                    AdditionalErrorInformation = "{NULL}";
                }
                else
                {
                    BaseModel baseModel = additionalInfo as BaseModel;

                    if (baseModel != null)
                    {
                        AdditionalErrorInformation = baseModel.ToString();
                    }
                    else
                    {
                        string asString = additionalInfo as string;
                        if (asString != null) AdditionalErrorInformation = asString;
                        else
                            AdditionalErrorInformation = additionalInfo.ToLogString<object>();
                    }
                }
            }


            /// <summary>
            /// ErrorCode is read from the wrapped exception on every access, unlike
            /// AdditionalErrorInformation, which is fixed at construction.
            /// </summary>
            [UsedImplicitly]
            public BrateRelErrorCodeType ErrorCode => WrappedException.ErrorCode;


            [UsedImplicitly]
            public string AdditionalErrorInformation { get; private set; }
        }
    }
}
