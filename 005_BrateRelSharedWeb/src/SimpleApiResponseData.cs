/*
 * Pairs a response contract with its HTTP status. Both 401 Unauthorized and 403 Forbidden count as
 * authentication errors.
 */
using System.Net;
using BrateRel.Shared.Core;

namespace BrateRel.Shared.Web
{
    public class SimpleApiResponseData<TResponseContract> : BaseModel
    {
        public TResponseContract ResponseContract { get; set; }
        public bool IsAuthenticationError => StatusCode == HttpStatusCode.Unauthorized || StatusCode == HttpStatusCode.Forbidden;
        public HttpStatusCode StatusCode { get; set; }
    }
}
