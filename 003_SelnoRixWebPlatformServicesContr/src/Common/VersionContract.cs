/*
 * Represents a major.minor.build version for JSON, built empty, from three integers, or from a
 * System.Version.
 */
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Common
{
    /// <summary>
    /// All three numbers are Required.Always.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class VersionContract : BaseContract
    {
        #region Constructors

        /// <summary>
        /// </summary>
        public VersionContract()
        {
        }

        /// <summary>
        /// </summary>
        /// <param name="majorVersion"></param>
        /// <param name="minorVersion"></param>
        /// <param name="buildNumber"></param>
        public VersionContract(int majorVersion, int minorVersion, int buildNumber = 0)
        {
            // The build number defaults to 0, so new VersionContract(2, 5) gives 2.5.0.
            MajorVersion = majorVersion;
            MinorVersion = minorVersion;
            BuildNumber = buildNumber;
        }

        /// <summary>
        /// </summary>
        /// <param name="version"></param>
        public VersionContract(System.Version version)
        {
            // A null version leaves all three numbers at 0 instead of throwing.
            if (version == null) return;
            MajorVersion = version.Major;
            MinorVersion = version.Minor;
            // System.Version reports Build as -1 when it was created from only major and minor, so
            // new Version(2, 5) yields BuildNumber -1 here. Revision is dropped.
            BuildNumber = version.Build;
        }

        #endregion

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "majorVersion")]
        public int MajorVersion { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "minorVersion")]
        public int MinorVersion { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "buildNumber")]
        public int BuildNumber { get; set; }
    }
}
