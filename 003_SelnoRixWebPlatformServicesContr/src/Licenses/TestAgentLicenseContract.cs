namespace SelnoRix.WebPlatform.Services.Contracts.Licenses
{
    using Newtonsoft.Json;

    /// <summary>
    /// License is the basis of access to the performance portal.
    /// A farmer’s employees, ag consultants and equipment dealers may all need different licenses to assist the farmer’s performance portal.
    /// Our licenses primarily cover two products: AgControl 400 (AC400) and the performance portal.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class TestAgentLicenseContract : LicenseContract
    {
        /// <summary>
        /// Parameterless constructor kept so the serializer can create instances.
        /// </summary>
        public TestAgentLicenseContract()
        {
        }

        /// <summary>
        /// The base constructor copies the shared licence fields first; this one then copies the
        /// two test-agent fields. A null source leaves them at their defaults.
        /// </summary>
        public TestAgentLicenseContract(TestAgentLicenseContract toCopy) : base(toCopy)
        {
            if (toCopy != null)
            {
                SelnoRixLicenseId = toCopy.SelnoRixLicenseId;

                ExtendedName = toCopy.ExtendedName;
            }
        }

        /// <summary>
        /// Order 10 places this after the base licence properties, which use orders 0 to 3.
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "selnoRixLicenseId")]
        public int SelnoRixLicenseId { get; set; }

        /// <summary>
        /// Gets or sets the test agent account extended name.
        /// </summary>
        [JsonProperty(Order = 11, Required = Required.Default, PropertyName = "extendedName")]
        public string ExtendedName { get; set; }
    }
}
