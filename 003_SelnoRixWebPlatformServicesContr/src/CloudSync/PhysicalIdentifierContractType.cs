using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SelnoRix.WebPlatform.Services.Contracts.CloudSync
{
    /// <summary>
    /// The phyiscal identifier type.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PhysicalIdentifierContractType
    {
        /// <summary>
        /// Unknown type.  This should never be set unless the caller is unaware of what type it is providing.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Grower type.
        /// </summary>
        Grower = 1,

        /// <summary>
        /// Farm type.
        /// </summary>
        Farm = 2,

        /// <summary>
        /// Field type.
        /// </summary>
        Field = 3,

        /// <summary>
        /// Field boundary type.
        /// </summary>
        FieldBoundary = 4,

        /// <summary>
        /// Logged dataset layer type.
        /// </summary>
        LoggedDatasetLayer = 6,

        /// <summary>
        /// Logged dataset type.
        /// </summary>
        LoggedDataset = 7,

        /// <summary>
        /// Product type.
        /// </summary>
        Product = 8,

        /// <summary>
        /// Prescription dataset type.
        /// </summary>
        PrescriptionDataset = 16,

        /// <summary>
        /// Prescription dataset layer type.
        /// </summary>
        PrescriptionDatasetLayer = 17,

        /// <summary>
        /// Generic dataset type.
        /// </summary>
        GenericDataset = 18,

        /// <summary>
        /// Soil survey dataset type.
        /// </summary>
        SoilSurveyDataset = 19,

        /// <summary>
        /// Tile dataset type.
        /// </summary>
        TileDataset = 21,

        /// <summary>
        /// Installed tile run type.
        /// </summary>
        InstalledTileRun = 22,

        /// <summary>
        /// Planned tile run type.
        /// </summary>
        PlannedTileRun = 24,

        /// <summary>
        /// Scouting dataset type.
        /// </summary>
        ScoutingDataset = 26,

        /// <summary>
        /// Scouting dataset layer type.
        /// </summary>
        ScoutingDatasetLayer = 27,

        /// <summary>
        /// General note type.
        /// </summary>
        GeneralNote = 28,

        /// <summary>
        /// Image dataset type.
        /// </summary>
        ImageDataset = 32,

        /// <summary>
        /// Marks dataset type.
        /// </summary>
        MarksDataset = 34,
    }
}
