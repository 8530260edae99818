namespace SelnoRix.WebPlatform.Services.Contracts
{
    /// <summary>
    /// ApiConstants contains all of the standard path parameters used throughout the SelnoRix API end points.
    /// </summary>
    public static class ApiConstants
    {
        /// <summary>
        /// Bearer authentication type
        /// </summary>
        public const string BEARER_AUTHENTICATION_TYPE = "Bearer";

        /// <summary>
        /// The User-Agent Header Type
        /// </summary>
        public const string USER_AGENT_HEADER_TYPE = "User-Agent";

        /// <summary>
        /// Media type for json results
        /// </summary>
        public const string JSON_MEDIA_TYPE = "application/json";

        /// <summary>
        /// Media type for zip results.
        /// </summary>
        public const string ZIP_MEDIA_TYPE = "application/zip";

        /// <summary>
        /// Media type for PDF results.
        /// </summary>
        public const string PDF_MEDIA_TYPE = "application/pdf";

        /// <summary>
        /// Media type for any binary.
        /// </summary>
        public const string OCTET_STREAM_MEDIA_TYPE = "application/octet-stream";

        /// <summary>
        /// Media type for CSV
        /// </summary>
        public const string CSV_MEDIA_TYPE = "text/csv";

        /// <summary>
        /// Media type for HTML
        /// </summary>
        public const string HTML_MEDIA_TYPE = "text/html";

        /// <summary>
        /// Media type for a partial Map Layer File
        /// </summary>
        public const string MLF_PART_MEDIA_TYPE = "application/vnd.braterel.mlf-part";

        /// <summary>
        /// Multi-part form data key
        /// </summary>
        public const string FORM_DATA = "form-data";

        /// <summary>
        /// Hello world API for testing basic infrastructure
        /// </summary>
        public const string DIAGNOSTIC_HELLO_WORLD_API_PATH = "api/Diagnostic/HelloWorld";

        /// <summary>
        /// BrateRelDisplay registration API path
        /// </summary>
        public const string DISPLAY_REGISTRATION_API_PATH = "api/Registration/BrateRelDisplay";

        /// <summary>
        /// Heartbeat API path
        /// </summary>
        public const string DISPLAY_HEARTBEAT_PATH = "api/Telematics/DisplayHeartbeat";

        /// <summary>
        /// Data pulse cast from an BrateRel display 
        /// </summary>
        public const string DATA_PULSE_API_PATH = "api/DisplaySync/DataPulse";

        /// <summary>
        /// Data pulse cast from an BrateRel device 
        /// </summary>
        public const string DATA_PULSE_FINALIZE_API_PATH = "api/DisplaySync/DataPulseFinalize";

        /// <summary>
        /// Get active devices
        /// </summary>
        public const string DISPLAY_CAST_ACTIVE_DEVICES_PATH = "api/DisplaySync/ActiveDevices";

        /// <summary>
        /// Get active data pulses
        /// </summary>
        public const string DISPLAY_CAST_ACTIVE_DATA_PULSES_PATH = "api/DisplaySync/ActiveDataPulses";

        /// <summary>
        /// Displaycast file listing path
        /// </summary>
        public const string DISPLAY_CAST_FILE_LISTING_PATH = "api/DisplaySync/Listing";

        /// <summary>
        /// Displaycast file upload path
        /// </summary>
        public const string DISPLAY_CAST_FILE_UPLOAD_PATH = "api/DisplaySync/Upload";

        /// <summary>
        /// Displaycast file (begin) chunked upload path
        /// </summary>
        public const string DISPLAY_CAST_BEGIN_UPLOAD_PATH = "api/DisplaySync/BeginUpload";

        /// <summary>
        /// Displaycast file (partial) chunked upload path
        /// </summary>
        public const string DISPLAY_CAST_PARTIAL_UPLOAD_PATH = "api/DisplaySync/PartialUpload";

        /// <summary>
        /// Displaycast file (finalize) chunked upload path
        /// </summary>
        public const string DISPLAY_CAST_FINALIZE_UPLOAD_PATH = "api/DisplaySync/FinalizeUpload";

        /// <summary>
        /// File relay upload path
        /// </summary>
        public const string FILE_RELAY_UPLOAD_PATH = "api/FileRelay/Upload";

        /// <summary>
        /// File relay begin chunked upload path
        /// </summary>
        public const string FILE_RELAY_BEGIN_UPLOAD_PATH = "api/FileRelay/BeginUpload";

        /// <summary>
        /// File relay partial chunked upload path
        /// </summary>
        public const string FILE_RELAY_PARTIAL_UPLOAD_PATH = "api/FileRelay/PartialUpload";

        /// <summary>
        /// File relay finalize chunked upload path
        /// </summary>
        public const string FILE_RELAY_FINALIZE_UPLOAD_PATH = "api/FileRelay/FinalizeUpload";

        /// <summary>
        /// File relay file metadata download path
        /// </summary>
        public const string FILE_RELAY_FILE_METADATA_PATH = "api/FileRelay/DownloadMetadata";

        /// <summary>
        /// File relay file listing path
        /// </summary>
        public const string FILE_RELAY_LISTING_PATH = "api/FileRelay/Listing";

        /// <summary>
        /// File relay allowed file types
        /// </summary>
        public const string FILE_RELAY_ALLOWED_FILE_TYPES = "api/FileRelay/AllowedFileTypes";

        /// <summary>
        /// File relay file processing status path
        /// </summary>
        public const string FILE_PROCESSING_STATUS_PATH = "api/FileRelay/FileProcessingStatus";

        /// <summary>
        /// Cloud sync file upload path
        /// </summary>
        public const string CLOUD_SYNC_UPLOAD_PATH = "api/CloudSync/Upload";

        /// <summary>
        /// Contacts partners path
        /// </summary>
        public const string CONTACTS_PARTNERS_PATH = "api/Contacts/Partners";

        /// <summary>
        /// Contacts verify partner (selection) path
        /// </summary>
        public const string CONTACTS_VERIFY_PARTNER_PATH = "api/Contacts/VerifyPartnerContact";

        /// <summary>
        /// Third party organizations that allow uploads.
        /// </summary>
        public const string THIRD_PARTY_JOHN_DEERE_ORGANIZATIONS_ALLOWING_UPLOAD_PATH = "api/ThirdParty/JohnDeereOrganizationsAllowingUpload";

        /// <summary>
        /// Mobile heartbeat path
        /// </summary>
        public const string MOBILE_HEARTBEAT_PATH = "api/Telematics/MobileHeartbeat";

        /// <summary>
        /// AgronomicTransfer field export path
        /// </summary>
        public const string AGRONOMIC_TRANSFER_FIELDS = "api/AgronomicTransfer/FieldTransferData";

        /// <summary>
        /// AgronomicTransfer Product export path
        /// </summary>
        public const string AGRONOMIC_TRANSFER_PRODUCTS = "api/AgronomicTransfer/ProductTransferData";

        /// <summary>
        /// Real-Time Map API Path
        /// </summary>
        public const string REAL_TIME_ACTIVE_MAP_INFORMATION_PATH = "api/RealTimeMap/ActiveMapInformation";

        /// <summary>
        /// Mlf (partial) file relay API path
        /// </summary>
        public const string REAL_TIME_MAP_LOG_FILE_PART_PATH = "api/RealTimeMap/MlfFilePart";

        /// <summary>
        /// Sms Agent Registration API Path
        /// </summary>
        public const string API_SMS_REGISTRATION_PATH = "api/Registration/Sms";

        #region Account

        /// <summary>
        /// Create account with owner, and authentication
        /// </summary>
        public const string ACCOUNT_CREATE_PATH = "api/Account/CreateAccount";

        /// <summary>
        /// Details path
        /// </summary>
        public const string ACCOUNT_DETAILS_PATH = "api/Account/Details";

        /// <summary>
        /// Billing details path
        /// </summary>
        public const string ACCOUNT_BILLING_DETAILS_PATH = "api/Account/BillingDetails";

        /// <summary>
        /// Edit an account and owner
        /// </summary>
        public const string ACCOUNT_EDIT_ACCOUNT_AND_OWNER_PATH = "api/Account/EditAccountAndOwner";

        /// <summary>
        /// Edit an user within an account
        /// </summary>
        public const string ACCOUNT_EDIT_USER_PATH = "api/Account/EditUser";

        /// <summary>
        /// SMS Maintenance Status
        /// </summary>
        public const string ACCOUNT_SMS_MAINTENANCE_STATUS_PATH = "api/Account/SmsMaintenanceStatus";

        /// <summary>
        /// Validate Account Credentials API Path
        /// </summary>
        public const string ACCOUNT_VALIDATE_CREDENTIALS_API_PATH = "api/Account/ValidateCredentials";

        /// <summary>
        /// Validate Account Credentials and return Account details
        /// </summary>
        public const string ACCOUNT_VALIDATE_CREDENTIALS_AND_GET_DETAILS_API_PATH =
            "api/Account/ValidateAndAccountDetails";

        /// <summary>
        /// Account details and license information
        /// </summary>
        public const string ACCOUNT_DETAILS_AND_LICENSES_API_PATH =
            "api/Account/AccountDetailsAndLicenses";

        /// <summary>
        /// Validate Account Credentials, generate and return One Time Authorization Code API Path
        /// </summary>
        public const string ACCOUNT_VALIDATE_CREDENTIALS_AND_GET_AUTH_CODE_PATH =
            "api/Account/ValidateAndAuthorizationCode";

        #endregion

        #region Import Service & Registration API Paths

        /// <summary>
        /// SMS Import Service Registration API Path
        /// </summary>
        public const string SMS_IMPORT_SERVICE_REGISTRATION_API_PATH = "api/Registration/SmsImportService";

        #endregion

        #region Import Service

        /// <summary>
        /// Import Service: Validate Work API Path
        /// </summary>
        public const string IMPORT_SERVICE_VALIDATE_WORK_API_PATH = "api/ImportService/ValidateWork";

        /// <summary>
        /// Import Service: Work Started API Path
        /// </summary>
        public const string IMPORT_SERVICE_WORK_STARTED_API_PATH =
            "api/ImportService/WorkRequestDownloadedAndProcessingStarted";

        /// <summary>
        /// Import Service: Work is Being Processed API Path
        /// </summary>
        public const string IMPORT_SERVICE_WORK_BEING_PROCESSED_API_PATH =
            "api/ImportService/WorkRequestIsBeingProcessed";

        /// <summary>
        /// Import Service: Work is Finished Being 'Generated'
        /// </summary>
        public const string IMPORT_SERVICE_DATA_GENERATION_COMPLETE_API_PATH =
            "api/ImportService/WorkRequestDataGenerationComplete";

        /// <summary>
        /// Import Service: Work Completed API Path
        /// </summary>
        public const string IMPORT_SERVICE_WORK_COMPLETE_API_PATH = "api/ImportService/WorkRequestComplete";

        /// <summary>
        /// Import Service: Work Has no Data API Path
        /// </summary>
        public const string IMPORT_SERVICE_WORK_HAS_NO_DATA_API_PATH =
            "api/ImportService/WorkRequestHasNoData";

        /// <summary>
        /// Import Service: Work Failed API Path
        /// </summary>
        public const string IMPORT_SERVICE_WORK_FAILED_API_PATH = "api/ImportService/WorkRequestFailed";

        /// <summary>
        /// Import Service: Work Retry Later API Path
        /// </summary>
        public const string IMPORT_SERVICE_WORK_RETRY_LATER_API_PATH = "api/ImportService/WorkRequestRetryLater";

        /// <summary>
        /// Import Service: Heartbeat API Path
        /// </summary>
        public const string IMPORT_SERVICE_HEARTBEAT_API_PATH = "api/ImportService/ImportWorkerRoleHeartbeat";

        #endregion

        #region Test Api Paths

        /// <summary>
        /// Create account and return generated account. Only an account is created.
        /// </summary>
        public const string TEST_CONTROLLER_CREATE_ACCOUNT_PATH = "api/Test/CreateAccount";

        /// <summary>
        /// Add user to account.
        /// </summary>
        public const string TEST_CONTROLLER_ADD_USER_PATH = "api/Test/AddUser";

        /// <summary>
        /// Destroy an account.
        /// </summary>
        public const string TEST_CONTROLLER_DESTROY_ACCOUNT_PATH = "api/Test/DestroyAccount";

        /// <summary>
        /// Get all files currently processing for a given account.
        /// </summary>
        public const string TEST_CONTROLLER_ACCOUNT_FILE_PROCESSING_STATUS_PATH =
            "api/Test/AccountFileProcessingStatus";

        /// <summary>
        /// Reset Account VDM repository.
        /// </summary>
        public const string TEST_CONTROLLER_ACCOUNT_VDM_REPOSITORY_RESET_PATH =
            "api/Test/ResetAccountVdmRepository";

        /// <summary>
        /// Save Legend Preferences to DB.
        /// </summary>
        public const string TEST_CONTROLLER_ACCOUNT_SAVE_LEGEND_PREFERENCES_PATH =
            "api/Test/SaveLegendPreferences";

        /// <summary>
        /// Modify agent licenses.
        /// </summary>
        public const string TEST_CONTROLLER_MODIFY_AGENT_LICENSES = "api/Test/ModifyAgentLicenses";

        #endregion

        #region Security

        /// <summary>
        /// OAuth 2.0 Authorize Endpoint (Currently only Implicit Grant Type is Supported).
        /// </summary>
        public const string OAUTH_TWO_AUTHORIZE_API_PATH = "api/oauth2/authorize";

        /// <summary>
        /// OAuth 2.0 Token Endpoint
        /// </summary>
        public const string OAUTH_TWO_TOKEN_API_PATH = "api/oauth2/token";

        #endregion
    }
}
