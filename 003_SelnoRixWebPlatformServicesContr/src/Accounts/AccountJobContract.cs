/*
 * Records a queued account job: its type and date, plus nullable enqueue and completion times,
 * with a copy constructor for duplicating a job.
 */
using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Accounts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AccountJobContract : BaseContract
    {
        #region Con(De)structor

        /// <summary>
        /// </summary>
        public AccountJobContract()
        {
        }

        /// <summary>
        /// </summary>
        /// <param name="toCopy"></param>
        public AccountJobContract(AccountJobContract toCopy)
        {
            // A null source leaves the new job at its defaults: JobType is null, JobDate is
            // DateTime.MinValue, and both optional dates are null.
            if (null == toCopy) return;
            // Only the four properties declared here are copied. DateTime values and strings carry
            // no shared mutable state, so later changes to either job do not affect the other.
            JobType = toCopy.JobType;
            JobDate = toCopy.JobDate;
            EnqueueDate = toCopy.EnqueueDate;
            CompletionDate = toCopy.CompletionDate;
        }

        #endregion

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "jobType")]
        public String JobType { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "jobDate")]
        public DateTime JobDate { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "enqueueDate")]
        public DateTime? EnqueueDate { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "completionDate")]
        public DateTime? CompletionDate { get; set; }
    }
}
