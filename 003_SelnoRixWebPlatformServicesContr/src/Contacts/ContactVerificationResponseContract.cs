/*
 * Extends a contact record with verification results: whether the contact can receive data, the
 * allowed file types, the current user's contact details, and an error message and constant.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Contacts
{
    /// <summary>
    /// The keys at Order 10 to 12 must appear in the JSON, and the list and contact may be null.
    /// The two error fields are optional.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ContactVerificationResponseContract : ContactContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.AllowNull, PropertyName = "isAbleToReceiveData")]
        public Boolean IsAbleToReceiveData { get; set; }
        
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 11, Required = Required.AllowNull, PropertyName = "allowedFileTypes")]
        public List<String> AllowedFileTypes { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 12, Required = Required.AllowNull, PropertyName = "currentUserContactInfo")]
        public ContactContract CurrentUserContactInfo { get; set; }

        /// <summary>
        /// These constants carry no JsonProperty, so they are not serialized under opt-in. Being
        /// const, their values are compiled into calling code, so callers must be rebuilt after a
        /// change. The values differ in casing, so matching must use the exact text.
        /// </summary>
        public const string CONTACT_NOT_FOUND = "CONTACT_NOT_FOUND";
        public const string UNKNOWN_ERROR = "Unknown";
        public const string NO_PERMISSION_TO_RECEIVE = "NoPermissionToReceive";
        public const string NO_PERMISSION_TO_TRANSMIT = "NoPermissionToTransmit";

        public const string SAME_ACCOUNT = "SameAccount";

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 14, Required = Required.Default, PropertyName = "verificationErrorMessage")]
        public String VerificationErrorMessage { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 15, Required = Required.Default, PropertyName = "verificationErrorConstant")]
        public String VerificationErrorConstant { get; set; }
    }
}
