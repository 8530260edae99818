namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    /// <summary>
    /// File Processing Status Constants.
    /// </summary>
    public static class FileProcessingStatusConstants
    {
        /// <summary>
        /// Not Found status
        /// </summary>
        public const string NOT_FOUND = "NotFound";

        /// <summary>
        /// No Processing status
        /// </summary>
        public const string NO_PROCESSING = "NoProcessing";

        /// <summary>
        /// Pending status
        /// </summary>
        public const string PENDING = "Pending";

        /// <summary>
        /// In Progress status
        /// </summary>
        public const string IN_PROGRESS = "InProgress";

        /// <summary>
        /// Complete status
        /// </summary>
        public const string COMPLETE = "Complete";

        /// <summary>
        /// Failed status
        /// </summary>
        public const string FAILED = "Failed";
    }
}
