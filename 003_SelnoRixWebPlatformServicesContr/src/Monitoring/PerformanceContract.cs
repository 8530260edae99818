/*
 * Carries performance and host-health figures for a monitoring report. Every property is left out
 * of the JSON when it holds its default, so readers must treat a missing field as that default.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Monitoring
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// No property sets PropertyName, so the camel-case strategy derives each JSON name, e.g.
    /// PerformanceTestElapsedTimeInMs becomes performanceTestElapsedTimeInMs.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class PerformanceContract : BaseContract
    {
        /// <summary>
        /// Ignore drops a value equal to its type default, so an elapsed time of 0 ms is omitted
        /// rather than written as 0.
        /// </summary>
        [JsonProperty(Order = 0, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int PerformanceTestElapsedTimeInMs { get; set; }

        [JsonProperty(Order = 1, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int TestCount { get; set; }

        [JsonProperty(Order = 2, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int AveragePerformanceElapsedTimeInMs { get; set; }

        /// <summary>
        /// An unset DateTime equals DateTime.MinValue, its default, and is omitted.
        /// </summary>
        [JsonProperty(Order = 3, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime ApplicationStartTime { get; set; }

        /// <summary>
        /// Only a null list is omitted; an empty list is not the default and is written as [].
        /// </summary>
        [JsonProperty(Order = 4, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public List<string> ActiveWorkers { get; set; }

        [JsonProperty(Order = 5, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int ExpectedWorkerCount { get; set; }

        [JsonProperty(Order = 10, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SelnoRixVersion { get; set; }

        [JsonProperty(Order = 11, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string RunMode { get; set; }

        [JsonProperty(Order = 12, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long RoleEventId { get; set; }

        [JsonProperty(Order = 13, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PlatformRoleType { get; set; }

        [JsonProperty(Order = 20, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string ProcessRam { get; set; }

        [JsonProperty(Order = 21, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string PeakProcessRam { get; set; }

        [JsonProperty(Order = 22, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string SystemHdFreeSpace { get; set; }
    }
}
