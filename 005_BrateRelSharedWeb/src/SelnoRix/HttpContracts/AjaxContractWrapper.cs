/*
 * Envelope for JSON responses whose payload sits under a "data" property, which may be null.
 */
using Newtonsoft.Json;

namespace BrateRel.Shared.Web.SelnoRix.HttpContracts
{
    public class AjaxContractWrapper<TData>
    {
        [JsonProperty(Order = 10, Required = Required.AllowNull, PropertyName = "data")]
        public TData Data { get; set; }
    }
}
