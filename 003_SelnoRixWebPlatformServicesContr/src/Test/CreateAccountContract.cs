using System;
using System.Collections.Generic;
using SelnoRix.WebPlatform.Services.Contracts.Common;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Test
{
    /// <summary>
    /// The create test account contract.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class CreateAccountContract : BaseContract
    {
        /// <summary>
        /// The file transfer license string.
        /// </summary>
        public const string FILE_TRANSFER_LICENSE_STRING = "FileTransfer";

        /// <summary>
        /// An alias that shares the value "FileTransfer". Comparing against either constant matches
        /// the same license.
        /// </summary>
        public const string SELNORIX_ESSENTIALS_STRING = FILE_TRANSFER_LICENSE_STRING;
        /// <summary>
        /// The remote viewing license string.
        /// </summary>
        public const string REMOTE_VIEWING_LICENSE_STRING = "RemoteViewing";

        /// <summary>
        /// The SMS advanced license string.
        /// </summary>
        public const string SMS_ADVANCED_LICENSE_STRING = "SmsAdvanced";

        /// <summary>
        /// The SMS basic license string.
        /// </summary>
        public const string SMS_BASIC_LICENSE_STRING = "SmsBasic";

        /// <summary>
        /// The SelnoRix extensions license string.
        /// </summary>
        public const string SELNORIX_EXTENSIONS_LICENSE_STRING = "SelnoRixLimitsExtension";

        /// <summary>
        /// The API consumption license that allows API consumption through the SelnoRix API endpoint (for partners only).
        /// </summary>
        public const string SELNORIX_API_ACCESS_LICENSE_STRING = "SelnoRixApiAccess";

        /// <summary>
        /// The SMS booklet printing license string.
        /// </summary>
        public const string SMS_BOOKLET_PRINTING_STRING = "BookletPrinting";

        /// <summary>
        /// The sms plot prescription license string.
        /// </summary>
        public const string SMS_PLOT_PRESCRIPTION_STRING = "PlotPrescription";

        /// <summary>
        /// The SMS water management license string.
        /// </summary>
        public const string SMS_WATER_MANAGEMENT_STRING = "WaterManagement";

        /// <summary>
        /// The SMS field trial license string.
        /// </summary>
        public const string SMS_FIELD_TRIAL_STRING = "SmsFieldTrial";

        /// <summary>
        /// The "Halt" licenses switch a feature off for the account instead of granting one.
        /// </summary>
        public const string NO_SOIL_SURVEY_IMPORT_LICENSE_STRING = "HaltSoilSurveyImport";

        public const string NO_AUTOMATIC_BOUNDARY_TRACING_STRING = "HaltAutomaticBoundaryTracing";

        public const string NO_THIRD_PARTY_FILE_PROCESSING_LICENSE_STRING = "HaltThirdPartyFileProcessing";
        public const string NO_DELETE_AGRONOMIC_DATA = "HaltDeleteAgronomicData";

        public const string NO_MERGE_FIELDS = "HaltMergeFields";

        public const string NO_SETUP_SYNC_IMPORT = "HaltSetupSyncImport";

        public const string NO_DEACTIVATE_AGRONOMIC_DATA = "HaltDeactivateAgronomicData";
        
        /// <summary>
        /// Lists the license names treated as single-use. The list includes FileTransfer and the
        /// API access license along with every Halt license. Each call yields a fresh lazy sequence
        /// in the order shown. A license added above is not covered until it is yielded here.
        /// </summary>
        public static IEnumerable<string> GetSingleUseLicenses()
        {
            yield return SELNORIX_API_ACCESS_LICENSE_STRING;
            
            yield return NO_SOIL_SURVEY_IMPORT_LICENSE_STRING;

            yield return NO_THIRD_PARTY_FILE_PROCESSING_LICENSE_STRING;
            yield return NO_DELETE_AGRONOMIC_DATA;

            yield return NO_MERGE_FIELDS;

            yield return NO_SETUP_SYNC_IMPORT;

            yield return NO_DEACTIVATE_AGRONOMIC_DATA;

            yield return NO_AUTOMATIC_BOUNDARY_TRACING_STRING;

            yield return FILE_TRANSFER_LICENSE_STRING;
        }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        [JsonProperty(
            Order = 0,
            Required = Required.Always,
            PropertyName = "userName")]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        /// <value>
        /// The email address.
        /// </value>
        [JsonProperty(
            Order = 1,
            Required = Required.Always,
            PropertyName = "emailAddress")]
        public string EmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        [JsonProperty(
            Order = 2,
            Required = Required.Always,
            PropertyName = "password")]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is eula accepted.
        /// </summary>
        /// <value><c>true</c> if this instance is eula accepted; otherwise, <c>false</c>.</value>
        [JsonProperty(
            Order = 3,
            Required = Required.Always,
            PropertyName = "isEulaAccepted")]
        public bool IsEulaAccepted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is create sub users for,
        /// testing.
        /// </summary>
        /// <value><c>true</c> if create sub users for, testing; otherwise, <c>false</c>.</value>
        [JsonProperty(
            Order = 4,
            Required = Required.Default,
            PropertyName = "createSubUsers")]
        public bool CreateSubUsers { get; set; }

        /// <summary>
        /// Gets or sets the licenses to add to the account.
        /// </summary>
        /// <value>The licenses.</value>
        [JsonProperty(
            Order = 5,
            Required = Required.AllowNull,
            PropertyName = "licenses")]
        public List<string> Licenses { get; set; }

        /// <summary>
        /// Gets or sets the file transfer storage remaining.
        /// </summary>
        /// <value>
        /// The file transfer storage remaining.
        /// </value>
        [JsonProperty(
            Order = 6,
            Required = Required.Default,
            PropertyName = "fileTransferStorageRemaining")]
        public long? FileTransferStorageRemaining { get; set; }

        /// <summary>
        /// Gets or sets the license expiration date.
        /// </summary>
        /// <value>
        /// The license expiration date.
        /// </value>
        [JsonProperty(
            Order = 7,
            Required = Required.Default,
            PropertyName = "licenseExpirationDate")]
        public DateTime? LicenseExpirationDate { get; set; }

        /// <summary>
        /// Optional flag. When it is absent from the payload it deserializes as false.
        /// </summary>
        [JsonProperty(
            Order = 8,
            Required = Required.Default,
            PropertyName = "enableSmsEducation")]
        public bool EnableSmsEducation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [enqueue synchronization tasks immediately].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [enqueue synchronization tasks immediately]; otherwise, <c>false</c>.
        /// </value>
        [JsonProperty(
            Order = 9,
            Required = Required.Default,
            PropertyName = "enqueueDefaultTasksImmediately")]
        public bool EnqueueDefaultTasksImmediately { get; set; }

        /// <summary>
        /// Gets or sets the test customer id.
        /// </summary>
        /// <value>
        /// The test customer id.
        /// </value>
        [JsonProperty(
            Order = 10,
            Required = Required.Default,
            PropertyName = "testCustomerId")]
        public int? TestCustomerId { get; set; }

        /// <summary>
        /// Optional switches that ask for extra license sets. Each one defaults to false when
        /// omitted.
        /// </summary>
        [JsonProperty(
            Order = 11,
            Required = Required.Default,
            PropertyName = "addSmsMobileLicenses")]
        public bool AddSmsMobileLicenses { get; set; }

        /// <summary>
        /// Defaults to false when omitted, like the other optional license switches.
        /// </summary>
        [JsonProperty(
            Order = 12,
            Required = Required.Default,
            PropertyName = "addCaseBasicLicenses")]
        public bool AddCaseBasicLicenses { get; set; }

        /// <summary>
        /// Defaults to false when omitted, like the other optional license switches.
        /// </summary>
        [JsonProperty(
            Order = 13,
            Required = Required.Default,
            PropertyName = "addCaseAdvancedLicenses")]
        public bool AddCaseAdvancedLicenses { get; set; }

        /// <summary>
        /// Gets or sets the account address.
        /// This is an optional setting, typically provided on request to test account
        /// creation to facilitate automatic creation of a company that is based upon this
        /// test user account.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        [JsonProperty(
            Order = 20,
            Required = Required.Default,
            PropertyName = "address")]
        public AddressContract Address { get; set; }

        /// <summary>
        /// Gets or sets the account name hint.
        /// This is an optional setting.
        /// </summary>
        /// <value>
        /// The account name hint.
        /// </value>
        [JsonProperty(
            Order = 21,
            Required = Required.Default,
            PropertyName = "accountNameHint")]
        public string AccountNameHint { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The password is masked only for the duration of the base JSON dump. This temporarily
            // mutates the instance, so concurrent readers could see the mask. If serialization
            // throws, the base method catches it, so the restore below still runs.
            var securePassword = Password;
            Password = "********";
            var returnValue = base.ToString();
            Password = securePassword;
            return returnValue;
        }
    }
}
