using System;
using Newtonsoft.Json;

namespace BrateRel.Shared.Core
{
    /// <summary>
    /// The base of every model and cache item. ToString writes the model's properties as JSON, so
    /// a secure model can mask a value while its text is made.
    /// </summary>
    [Serializable]
    public abstract class BaseModel
    {
        public override string ToString()
        {
            try
            {
                return JsonConvert.SerializeObject(this, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
            }
            catch (Exception)
            {
                return GetType().FullName;
            }
        }
    }
}
