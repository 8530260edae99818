namespace SelnoRix.WebPlatform.Services.Contracts.Devices
{
    /// <summary>
    /// The list of possible display operation types that can be associated with a 'show' device.
    /// </summary>
    public static class BrateRelDisplayOperationConstants
    {
        /// <summary>
        /// Unknown operation type.
        /// </summary>
        public const string UNKNOWN = "Unknown";

        /// <summary>
        /// Tillage operation type.
        /// </summary>
        public const string TILLAGE = "Tillage";

        /// <summary>
        /// Planting operation type.
        /// </summary>
        public const string PLANTING = "Planting";

        /// <summary>
        /// Spraying operation type.
        /// </summary>
        public const string SPRAYING = "Spraying";

        /// <summary>
        /// Spreading operation type.
        /// </summary>
        public const string SPREADING = "Spreading";

        /// <summary>
        /// Harvesting operation type.
        /// </summary>
        public const string HARVESTING = "Harvesting";

        /// <summary>
        /// Data Gathering operation type.
        /// </summary>
        public const string DATA_GATHERING = "DataGathering";

        /// <summary>
        /// Fuel Usage Tracking operation type.
        /// </summary>
        public const string FUEL_USAGE_TRACKING = "FuelUsageTracking";

        /// <summary>
        /// Activity Switch type.
        /// </summary>
        public const string ACTIVITY_SWITCH = "ActivitySwitch";

        /// <summary>
        /// Surveying operation type.
        /// </summary>
        public const string SURVEYING = "Surveying";

        /// <summary>
        /// Tiling operation type.
        /// </summary>
        public const string TILING = "Tiling";

        /// <summary>
        /// Pre-ripping tiling operation type.
        /// </summary>
        public const string TILING_PRE_RIP = "TilingPreRip";

        /// <summary>
        /// Guidance operation type.
        /// </summary>
        public const string GUIDANCE = "Guidance";

        /// <summary>
        /// Forage Harvest operation type.
        /// </summary>
        public const string FORAGE_HARVEST = "ForageHarvesting";
    }
}
