/*
 * Gives access to an API response's base contract, its error contract and whether it is an error.
 */
using SelnoRix.WebPlatform.Services.Contracts;
using SelnoRix.WebPlatform.Services.Contracts.Errors;

namespace BrateRel.Shared.Web
{
    public interface IApiResponseData
    {
        BaseContract BaseResponseContract { get; }
        ErrorContract ErrorContract { get; }
        bool IsError { get; }
    }
}
