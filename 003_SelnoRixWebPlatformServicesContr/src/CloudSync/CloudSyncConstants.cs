namespace SelnoRix.WebPlatform.Services.Contracts.CloudSync
{
    /// <summary>
    /// Cloud sync constants
    /// </summary>
    public static class CloudSyncConstants
    {
        /// <summary>
        /// Cloud sync file listing path
        /// </summary>
        public const string CLOUD_SYNC_FILE_LISTING_END_POINT = "api/CloudSync/Listing";

        /// <summary>
        /// Cloud sync Generate AgTxfr path
        /// </summary>
        public const string GENERATE_AG_TXFR_FILE_END_POINT = "api/CloudSync/GenerateAgTransferFile";

        /// <summary>
        ///  Generate Note AgTxfr path
        /// </summary>
        public const string GENERATE_NOTE_AG_TXFR_FILE_END_POINT = "api/CloudSync/GenerateNotesAgTransferFile";

        /// <summary>
        /// Get Agronomic General Notes Watermark (i.e. last modified date)
        /// </summary>
        public const string GENERAL_NOTES_WATERMARK_END_POINT = "api/CloudSync/GeneralNotesWatermark";

        /// <summary>
        /// Retrieve Transferable General Note Information (XML + Attached Files)
        /// </summary>
        public const string GENERAL_NOTES_INFO_END_POINT = "api/CloudSync/GeneralNoteInfoTransfer";
    }
}
