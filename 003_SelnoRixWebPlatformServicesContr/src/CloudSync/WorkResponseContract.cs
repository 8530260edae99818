using System;

namespace SelnoRix.WebPlatform.Services.Contracts.CloudSync
{
    /// <summary>
    /// </summary>
    public class WorkResponseContract : BaseContract
    {
        /// <summary>
        /// </summary>
        public Guid WorkToken { get; set; }
    }
}
