/*
 * Carries real-time map information as a JSON object with three opt-in string members. All three
 * are optional on read, so a missing key leaves null. The two map-named members are plain strings,
 * so this contract does not parse their content.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.RealTime
{
	using Newtonsoft.Json;

	[JsonObject(MemberSerialization.OptIn)]
	public class RealTimeMapInformationContract : BaseContract
	{
		[JsonProperty(PropertyName = "realTimeMappableDatasetKeys", Required = Required.Default, Order = 0)]
		public string RealTimeMappableDatasetKeys { get; set; }

		[JsonProperty(PropertyName = "mapLogFileIdToSummaryDataMap", Required = Required.Default, Order = 1)]
		public string MapLogFileIdToSummaryDataMap { get; set; }

		[JsonProperty(PropertyName = "mapLogFileIdToDdiMetadataMap", Required = Required.Default, Order = 2)]
		public string MapLogFileIdToDdiMetadataMap { get; set; }
	}
}
