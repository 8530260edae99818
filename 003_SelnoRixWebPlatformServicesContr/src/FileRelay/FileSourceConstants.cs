namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    /// <summary>
    /// The list of possible 'sources' that can be specified for any given file as part of the upload process.
    /// </summary>
    public static class FileSourceConstants
    {
        /// <summary>
        /// Unknown file source.
        /// </summary>
        public const string UNKNOWN = "Unknown";

        /// <summary>
        /// Generic file source.
        /// </summary>
        public const string GENERIC = "Generic";

        /// <summary>
        /// SelnoRix file source.
        /// </summary>
        public const string SELNORIX = "SelnoRix";

        /// <summary>
        /// BrateRel file source.
        /// </summary>
        public const string BRATEREL = "BrateRel";

        /// <summary>
        /// AutoFarm Grower Office file source.
        /// </summary>
        public const string AUTO_FARM = "Autofarm";

        /// <summary>
        /// Hardi file source.
        /// </summary>
        public const string HARDI = "Hardi";

        /// <summary>
        /// Evrard file source.
        /// </summary>
        public const string EVRARD = "Evrard";

        /// <summary>
        /// AGCO file source.
        /// </summary>
        public const string AGCO = "AgCo";

        /// <summary>
        /// CaseIH file source.
        /// </summary>
        public const string CASE_IH = "CaseIH";

        /// <summary>
        /// Claas file source.
        /// </summary>
        public const string CLAAS = "Claas";

        /// <summary>
        /// FlexiCoil file source.
        /// </summary>
        public const string FLEXI_COIL = "FlexiCoil";

        /// <summary>
        /// Gradient file source.
        /// </summary>
        public const string GRADIENT = "Gradient";

        /// <summary>
        /// HemisphereGps file source.
        /// </summary>
        public const string HEMISPHERE_GPS = "HemisphereGps";

        /// <summary>
        /// JohnDeere file source.
        /// </summary>
        public const string JOHN_DEERE = "JohnDeere";

        /// <summary>
        /// Kinze file source.
        /// </summary>
        public const string KINZE = "Kinze";

        /// <summary>
        /// Mid-Tech file source.
        /// </summary>
        public const string MID_TECH = "MidTech";

        /// <summary>
        /// New Holland file source.
        /// </summary>
        public const string NEW_HOLLAND = "NewHolland";

        /// <summary>
        /// PrecisionPlanting file source.
        /// </summary>
        public const string PRECISION_PLANTING = "PrecisionPlanting";

        /// <summary>
        /// Raven file source.
        /// </summary>
        public const string RAVEN = "Raven";

        /// <summary>
        /// Trimble file source.
        /// </summary>
        public const string TRIMBLE = "Trimble";

        /// <summary>
        /// Topcon file source.
        /// </summary>
        public const string TOPCON = "Topcon";

        /// <summary>
        /// Climate LLC File source
        /// </summary>
        public const string CLIMATE = "Climate";
    }
}
