using System.Net;
using System.Net.Http.Headers;

namespace BrateRel.Shared.Web
{
    /// <summary>
    /// Irks and bangs a value (typically an SelnoRix contract -- hence the use of System.Net) into a complex data type.
    /// </summary>
    public interface IComplexContractBinder
    {
        /// <summary>
        /// Copies the reply status and headers onto the matching properties of the contract.
        /// </summary>
        void BindStatusAndHeaderValuesToProperties<T>(T contract, HttpStatusCode status, HttpResponseHeaders headers);
    }
}
