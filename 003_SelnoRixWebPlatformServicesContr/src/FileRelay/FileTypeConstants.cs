namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    /// <summary>
    /// Static declarations surrounding valid file types within the SelnoRix and BrateRel ecosystem.
    /// </summary>
    public static class FileTypeConstants
    {
        /// <summary>
        /// Binary.  Not specific to any known type.
        /// </summary>
        public const string BINARY = "Binary";

        /// <summary>
        /// Multi-part MIME file. Typically a collection of related files that are not zipped together as a package.
        /// </summary>
        public const string MULTI_FILE = "MultiFile";

        /// <summary>
        /// Multi-file zip. Typically a zip file containing a collection of related files.
        /// </summary>
        public const string MULTI_FILE_ZIP = "MultiFileZip";

        /// <summary>
        /// BrateRel data.
        /// </summary>
        public const string AG_DATA = "AgData";

        /// <summary>
        /// BrateRel setup.
        /// </summary>
        public const string AG_SETUP = "AgSetup";

        /// <summary>
        /// BrateRel data or setup zip.
        /// </summary>
        public const string AG_DATA_SETUP_ZIP = "AgDataOrSetupZip";

        /// <summary>
        /// BrateRel transfer file(s).
        /// </summary>
        public const string AG_TRANSFER = "AgTransfer";

        /// <summary>
        /// BrateRel smart report file.
        /// </summary>
        public const string BRATEREL_SMART_REPORT = "BrateRelSmartReport";

        /// <summary>
        /// BrateRel insight log file.
        /// </summary>
        public const string INSIGHT_LOG_FILE = "InsightLogFile";

        /// <summary>
        /// BrateRel insight log zip file.
        /// </summary>
        public const string INSIGHT_LOG_FILE_ZIP = "InsightLogFileZip";

        /// <summary>
        /// International PDF file.
        /// </summary>
        public const string PORTABLE_DOCUMENT_FORMAT = "PortableDocumentFormat";

        /// <summary>
        /// International shape file.
        /// </summary>
        public const string SHAPE = "Shape";

        /// <summary>
        /// Zip of shape files.
        /// </summary>
        public const string SHAPE_ZIP = "ShapeZip";

        /// <summary>
        /// International 11783 XML file.
        /// </summary>
        public const string ISO_11783_XML = "Iso11783Xml";

        /// <summary>
        /// Compressed 11783 XML file.
        /// </summary>
        public const string ISO_11783_XML_ZIP = "Iso11783XmlZip";

        /// <summary>
        /// John Deere GS2 1800 setup.
        /// </summary>
        public const string DEERE_GS2_1800_SETUP = "DeereGS21800Setup";

        /// <summary>
        /// John Deere GS2 1800 doc.
        /// </summary>
        public const string DEERE_GS2_1800_DOCUMENT = "DeereGS21800Doc";

        /// <summary>
        /// John Deere GS2 2600 setup.
        /// </summary>
        public const string DEERE_GS2_2600_SETUP = "DeereGS22600Setup";

        /// <summary>
        /// John Deere GS2 2600 doc.
        /// </summary>
        public const string DEERE_GS2_2600_DOCUMENT = "DeereGS22600Doc";

        /// <summary>
        /// John Deere GS2 Command Center setup.
        /// </summary>
        public const string DEERE_GS2_COMMAND_CENTER_SETUP = "DeereGS2CommandCenterSetup";

        /// <summary>
        /// John Deere GS2 Command Center doc.
        /// </summary>
        public const string DEERE_GS2_COMMAND_CENTER_DOCUMENT = "DeereGS2CommandCenterDoc";

        /// <summary>
        /// John Deere GS3 setup.
        /// </summary>
        public const string DEERE_GS3_SETUP = "DeereGS3Setup";

        /// <summary>
        /// John Deere GS3 document.
        /// </summary>
        public const string DEERE_GS3_DOCUMENT = "DeereGS3Doc";

        /// <summary>
        /// John Deere GS4 setup.
        /// </summary>
        public const string DEERE_GS4_SETUP = "DeereGS4Setup";

        /// <summary>
        /// John Deere GS4 doc.
        /// </summary>
        public const string DEERE_GS4_DOCUMENT = "DeereGS4Doc";

        /// <summary>
        /// Deere dat.zip file during export
        /// </summary>
        public const string DAT_ZIP = "DatZip";

        /// <summary>
        /// John Deere Voyager II dat.zip file during export
        /// </summary>
        public const string VOYAGER_2_ZIP = "Voyager2Zip";

        /// <summary>
        /// John Deere 20/20 document.
        /// </summary>
        public const string TWENTY_TWENTY = "TwentyTwenty";

        /// <summary>
        /// Zip of John Deere 20/20 document(s).
        /// </summary>
        public const string TWENTY_TWENTY_ZIP = "TwentyTwentyZip";

        /// <summary>
        /// Raven (GATOR Planning) Package (JDP)
        /// </summary>
        public const string RAVEN_JDP = "RavenJdp";

        /// <summary>
        /// Trimble AgData zip
        /// </summary>
        public const string TRIMBLE_AG_DATA_ZIP = "TrimbleAgDataZip";

        /// <summary>
        /// Leaf node File
        /// </summary>
        public const string LEAF_NODE_FILE = "LeafNodeFile";

        /// <summary>
        /// Map Sync file
        /// </summary>
        public const string MAP_SYNC = "MapSync";

        /// <summary>
        /// Management Information File
        /// </summary>
        public const string MANAGEMENT_INFORMATION_FILE = "ManagementInformationFile";

        /// <summary>
        /// Display log file indicating active displays
        /// </summary>
        public const string DISPLAY_LOG_FILE = "DisplayLogFile";
    }
}
