/*
 * Error codes each have an explicit integer, so inserting or reordering members leaves existing
 * numbers unchanged. Codes are grouped into numeric blocks: the importer takes 100–256, notes take
 * the 500s, general and geometry failures take the 1000s, and higher blocks cover products, media,
 * dealer validation, analysis, editor, third-party connections, tracing, shape import and
 * security. JSON uses member names, so renaming a member changes its serialized text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrateRel.Common.Exceptions
{
    /// <summary>
    /// The converter writes names instead of numbers, e.g. 101 is written as
    /// "BaseAgronomicTransferDataImporter_MissingParent".
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BrateRelErrorCodeType
    {
        /// <summary>
        /// Zero is the default for an unset field, so a code that was never assigned reads as
        /// Unknown and not as None (150).
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 100–103 are general importer failures and come before the per-dataset ranges.
        /// </summary>
        BaseAgronomicTransferDataImporter_GroupingEntitiesTooDeep = 100,
        BaseAgronomicTransferDataImporter_MissingParent = 101,
        BaseAgronomicTransferDataImporter_BoundaryFieldMissing = 102,
        BaseAgronomicTransferDataImporter_ImportRetryFailure = 103,

        /// <summary>
        /// Logged-dataset reference checks run from 104 to 113, with the applied-product cycle
        /// (108) and mix product (109) placed among them.
        /// </summary>
        BaseAgronomicTransferDataImporter_LoggedDatasetGroupingEntityMissing = 104,
        BaseAgronomicTransferDataImporter_LoggedDatasetLayerParentDatasetMissing = 105,
        BaseAgronomicTransferDataImporter_LoggedDatasetAttributeDataDefinitionMissing = 106,
        BaseAgronomicTransferDataImporter_LoggedDatasetLayerOperationInstanceMissing = 107,
        BaseAgronomicTransferDataImporter_AppliedProductsCyclicDependency = 108,
        BaseAgronomicTransferDataImporter_MissingMixProduct = 109,
        BaseAgronomicTransferDataImporter_LoggedDatasetLayerProductMissing = 110,
        BaseAgronomicTransferDataImporter_LoggedDatasetSeasonMissing = 111,
        BaseAgronomicTransferDataImporter_LoggedDatasetLayerVehicleMissing = 112,
        BaseAgronomicTransferDataImporter_LoggedDatasetLayerImplementMissing = 113,
        
        /// <summary>
        /// 114–115 concern operational instances. 116–118 are not assigned, so prescriptions begin
        /// at 119.
        /// </summary>
        BaseAgronomicTransferDataImporter_OperationalInstanceMissingOperation = 114,
        BaseAgronomicTransferDataImporter_LoggedDatasetLayerOperationInstanceOperationOperationTypeInvalid = 115,

        /// <summary>
        /// Prescription-dataset codes span 119–128, with the attribute problems at 127–128.
        /// </summary>
        BaseAgronomicTransferDataImporter_PrescriptionDatasetGroupingEntityMissing = 119,
        BaseAgronomicTransferDataImporter_PrescriptionDatasetSeasonMissing = 120,
        BaseAgronomicTransferDataImporter_PrescriptionDatasetHasNoLayers = 121,
        BaseAgronomicTransferDataImporter_PrescriptionDatasetLayerHasNoSpatial = 122,
        BaseAgronomicTransferDataImporter_PrescriptionDatasetLayerSpatialHasInvalidBounds = 123,
        BaseAgronomicTransferDataImporter_PrescriptionDatasetHasInvalidBounds = 124,
        BaseAgronomicTransferDataImporter_PrescriptionDatasetLayerMissingProduct = 125,
        BaseAgronomicTransferDataImporter_PrescriptionDatasetLayerMissingOperation = 126,
        
        BaseAgronomicTransferDataImporter_PrescriptionDatasetLayerMissingAttributes = 127,
        BaseAgronomicTransferDataImporter_PrescriptionDatasetLayerInvalidAttributes = 128,

        /// <summary>
        /// Logged-dataset layer and section checks resume here and run from 129 to 136.
        /// </summary>
        BaseAgronomicTransferDataImporter_LoggedDatasetMissingLayers = 129,
        BaseAgronomicTransferDataImporter_LoggedDatasetLayerMissingSections = 130,
        BaseAgronomicTransferDataImporter_LoggedDatasetLayerMissingDepthZeroSection = 131,

        BaseAgronomicTransferDataImporter_LoggedDatasetSectionMissingAttributes = 132,

        BaseAgronomicTransferDataImporter_LoggedDatasetLayerMissingSpatialData = 133,
        BaseAgronomicTransferDataImporter_LoggedDatasetSectionInvalidDepth = 134,
        BaseAgronomicTransferDataImporter_LoggedDatasetSectionInvalidAttributes = 135,
        
        BaseAgronomicTransferDataImporter_LoggedDatasetLayerOperatorMissing = 136,

        /// <summary>
        /// Generic-dataset codes span 137–147, and their operator check is placed later at 211.
        /// </summary>
        BaseAgronomicTransferDataImporter_GenericDatasetGroupingEntityMissing = 137,
        BaseAgronomicTransferDataImporter_GenericDatasetProductMissing = 138,
        BaseAgronomicTransferDataImporter_GenericDatasetSeasonMissing = 139,
        BaseAgronomicTransferDataImporter_GenericDatasetOperationalInstanceMissing = 140,
        BaseAgronomicTransferDataImporter_GenericDatasetVehicleMissing = 141,
        BaseAgronomicTransferDataImporter_GenericDatasetImplementMissing = 142,
        BaseAgronomicTransferDataImporter_GenericDatasetMissingAttributes = 143,
        BaseAgronomicTransferDataImporter_GenericDatasetInvalidAttributes = 144,
        BaseAgronomicTransferDataImporter_GenericDatasetHasNoSpatial = 145,
        BaseAgronomicTransferDataImporter_GenericDatasetSpatialHasInvalidBounds = 146,

        BaseAgronomicTransferDataImporter_GenericDatasetOperationInstanceOperationOperationTypeInvalid = 147,

        /// <summary>
        /// Soil-survey codes start here at 148–149 and continue at 200–206.
        /// </summary>
        BaseAgronomicTransferDataImporter_SoilSurveyDatasetGroupingEntityMissing = 148,
        BaseAgronomicTransferDataImporter_SoilSurveyDatasetSeasonMissing = 149,

        /// <summary>
        /// None (150) is separate from Unknown (0) and Tracing_NoError (8002), so a test against
        /// one of them matches neither of the others.
        /// </summary>
        None = 150,

        /// <summary>
        /// 151–160 have no area prefix and sit between importer ranges. 161–199 are not assigned.
        /// </summary>
        InvalidOauthCredentials = 151,

        NetworkTimeout = 152,

        ErrorContract = 153,

        InvalidRequestMethod = 154,

        DeviceRegistrationRequired = 155,

        ResponseCodeInvalid = 156,

        UnAuthorized = 157,

        TosNotAccepted = 158,

        ValidationFailed = 159,

        NonOwnerAttempt = 160,

        /// <summary>
        /// Importer codes resume at 200 with the rest of the soil-survey checks.
        /// </summary>
        BaseAgronomicTransferDataImporter_SoilSurveyDatasetLayerHasNoSoilRegion = 200,
        BaseAgronomicTransferDataImporter_SoilSurveyDatasetHorizonHasInvalidDepth = 201,
        BaseAgronomicTransferDataImporter_SoilSurveyDatasetSpatialHasInvalidBounds = 202,
        BaseAgronomicTransferDataImporter_SoilSurveyDatasetLayerMissingAttributes = 203,
        BaseAgronomicTransferDataImporter_SoilSurveyDatasetLayerInvalidAttributes = 204,
        BaseAgronomicTransferDataImporter_SoilSurveyDatasetHorizonMissingAttributes = 205,
        BaseAgronomicTransferDataImporter_SoilSurveyDatasetHorizonInvalidAttributes = 206,

        /// <summary>
        /// The cyclic-dependency code 207 has the same suffix as 108 for applied products.
        /// </summary>
        BaseAgronomicTransferDataImporter_DataDefinitionCyclicDependency = 207,
        BaseAgronomicTransferDataImporter_DataDefinitionMissingDiscreteValues = 208,
        BaseAgronomicTransferDataImporter_DataDefinitionInvalidProductReference = 209,
        BaseAgronomicTransferDataImporter_DataDefinitionInvalidBaseDataDefinition = 210,
        BaseAgronomicTransferDataImporter_GenericDatasetOperatorMissing = 211,
        /// <summary>
        /// Scouting-dataset codes take 212–215.
        /// </summary>
        BaseAgronomicTransferDataImporter_ScoutingDatasetGroupingEntityMissing = 212,
        BaseAgronomicTransferDataImporter_ScoutingDatasetSeasonMissing = 213,
        BaseAgronomicTransferDataImporter_ScoutingDatasetVehicleMissing = 214,
        BaseAgronomicTransferDataImporter_ScoutingDatasetOperatorMissing = 215,
        /// <summary>
        /// Tiling starts at 216, image datasets take 217–222, and tiling resumes at 244.
        /// </summary>
        BaseAgronomicTransferDataImporter_TilingDatasetGroupingEntityMissing = 216,
        BaseAgronomicTransferDataImporter_ImageDatasetGroupingEntityMissing = 217,
        BaseAgronomicTransferDataImporter_ImageDatasetSeasonMissing = 218,
        BaseAgronomicTransferDataImporter_ImageDatasetVehicleMissing = 219,
        BaseAgronomicTransferDataImporter_ImageDatasetOperatorMissing = 220,
        BaseAgronomicTransferDataImporter_ImageDatasetProductMissing = 221,
        BaseAgronomicTransferDataImporter_ImageDatasetOperationalInstanceMissing = 222,
        /// <summary>
        /// Tile-run checks take 223–234, and 235–243 are not assigned.
        /// </summary>
        BaseAgronomicTransferDataImporter_InvalidConnectedTileRuns = 223,
        BaseAgronomicTransferDataImporter_TileRunHasNoSpatial = 224,
        BaseAgronomicTransferDataImporter_TileRunSpatialHasInvalidBounds = 225,
        BaseAgronomicTransferDataImporter_TileRunMissingSeason = 226,
        BaseAgronomicTransferDataImporter_TileRunMissingVehicle = 227,
        BaseAgronomicTransferDataImporter_TileRunMissingImplement = 228,
        BaseAgronomicTransferDataImporter_TileRunMissingOperator = 229,
        BaseAgronomicTransferDataImporter_TileRunMissingOperationalInstance = 230,
        BaseAgronomicTransferDataImporter_TileRunOperationalInstanceOperationOperationTypeInvalid = 231,
        BaseAgronomicTransferDataImporter_TileRunInvalidAttributes = 232,
        BaseAgronomicTransferDataImporter_TileRunMissingAttributes = 233,
        BaseAgronomicTransferDataImporter_TileSectionMissingTile = 234,

        BaseAgronomicTransferDataImporter_TilingDatasetHasInvalidBounds = 244,
        /// <summary>
        /// Guidance pattern and group codes take 245–251.
        /// </summary>
        BaseAgronomicTransferDataImporter_GuidancePatternBaseStationMissing = 245,
        BaseAgronomicTransferDataImporter_GuidanceGroupFieldMissing = 246,
        BaseAgronomicTransferDataImporter_GuidanceGroupSeasonMissing = 247,
        BaseAgronomicTransferDataImporter_GuidanceGroupOperationalInstanceMissing = 248,
        BaseAgronomicTransferDataImporter_GuidanceGroupVehicleMissing = 249,
        BaseAgronomicTransferDataImporter_GuidanceGroupImplementMissing = 250,
        BaseAgronomicTransferDataImporter_GuidanceGroupPatternsMissing = 251,
        
        

        /// <summary>
        /// Marks-dataset codes take 252–255.
        /// </summary>
        BaseAgronomicTransferDataImporter_MarksDatasetGroupingEntityMissing = 252,
        BaseAgronomicTransferDataImporter_MarksDatasetSeasonMissing = 253,
        BaseAgronomicTransferDataImporter_MarksDatasetVehicleMissing = 254,
        BaseAgronomicTransferDataImporter_MarksDatasetOperatorMissing = 255,

        /// <summary>
        /// 256 is the last importer code, and nothing is assigned from 257 to 499.
        /// </summary>
        BaseAgronomicTransferDataImporter_DefaultProductImportFailure = 256,
        
        /// <summary>
        /// Note-manager codes start the 500 block.
        /// </summary>
        GeneralNoteManager_NoteDoesNotExist = 500,
        GeneralNoteManager_FieldDoesNotExist = 501,
        GeneralNoteManager_NoteIsEmpty = 502,

        /// <summary>
        /// The 1000 block holds the unhandled-exception code and the failures up to 1006.
        /// </summary>
        UnhandledException = 1000,
        TooManyObjectsForSuppliedPhysicals = 1001,
        InconsistentElevationInMultiPoint = 1002,
        MergeOperationNotSupported = 1003,
        SpatialObjectStoredIsNotValid = 1004,
        SortingPolygonIntersectionNotValid = 1005,
        TrueSwathPolyRingsTotalAreaTooLarge = 1006,

        /// <summary>
        /// Product-manager codes use 1100–1101, and 1102 is not assigned.
        /// </summary>
        BaseBrateRelProductManager_NoExistingProductsByGroupForMerge = 1100,
        BaseBrateRelProductManager_ProductAlreadyExists = 1101,

        /// <summary>
        /// 1103–1105 are the all-attributes-malformed codes for sections, tile runs and datasets,
        /// in that order.
        /// </summary>
        AllSectionAttributesAreMalformed = 1103,
        AllTileRunAttributesAreMalformed = 1104,
        AllDatasetAttributesAreMalformed = 1105,
        
        UnitConversionNotSupported = 2000,

        /// <summary>
        /// Media-file codes take 2500–2503, with a storage code following at 2550.
        /// </summary>
        AgronomicMediaFileManager_WrapperDidNotReturnNamedStreamData = 2500,
        AgronomicMediaFileManager_CannotReadStream = 2501,
        AgronomicMediaFileManager_NamedStreamFileNameHasNoExtension = 2502,
        AgronomicMediaFileManager_NamedStreamFileNameExtension_NotValidMediaExtension = 2503,
        StorageAdapter_RangeNotSatisfiable = 2550,
        
        /// <summary>
        /// Dealer-validation codes take 2600–2603.
        /// </summary>
        BrateRelDealerValidation_Timeout = 2600,
        BrateRelDealerValidation_InvalidDealerIds = 2601,
        BrateRelDealerValidation_GeneralError = 2602,
        BrateRelDealerValidation_NoServiceConnection = 2603,
         
        TransformImporter_CorruptImportFile = 2700,
        
        /// <summary>
        /// 3000–3001 concern the mobile principal, and 4000 is the only code in its block.
        /// </summary>
        SelnoRixMobilePrincipal_MobilePrincipalNotSetOnThread = 3000,
        SelnoRixMobilePrincipal_CurrentUserIsNotLoggedIn = 3001,
        
        MapSyncFile_SourceMlf_InvalidHeader = 4000,

        /// <summary>
        /// Analysis codes take 5000–5004, and equation codes take 5100–5101.
        /// </summary>
        Analysis_NoPlatformPhysical = 5000,
        Analysis_NotEnoughData = 5001,
        Analysis_NoDataForAttributes = 5002,
        Analysis_InvalidRequestData = 5003,
        Analysis_NoClippingPolygon = 5004,

        Equations_EmptyResult = 5100,
        Equations_MismatchedProductTimeStamps = 5101,
        
        /// <summary>
        /// Editor codes start at 6000. 6001–6009 are not assigned, and the rest run without gaps
        /// from 6010 to 6030.
        /// </summary>
        Editor_Entity_NotFound = 6000,
        Editor_Name_Invalid = 6010,
        Editor_Name_Duplicate = 6011,
        Editor_MismatchedVersionTimestamp = 6012,
        /// <summary>
        /// Merge and delete codes come in matching triples at 6013–6015 and 6016–6018, and one more
        /// merge code sits at 6028.
        /// </summary>
        Editor_MergeFields_FieldPurchased = 6013,
        Editor_MergeFields_FieldDeleted = 6014,
        Editor_MergeFields_FieldMarkedForMerging = 6015,
        Editor_DeleteField_FieldPurchased = 6016,
        Editor_DeleteField_FieldDeleted = 6017,
        Editor_DeleteField_FieldMarkedForMerging = 6018,
        Editor_DeleteFarm_NoFieldsCanBeDeleted = 6019,
        Editor_DeleteGrower_NoFieldsCanBeDeleted = 6020,
        Editor_DeleteEntity_HasChildren = 6021,
        /// <summary>
        /// 6022–6023 share suffixes with importer codes 109 and 108.
        /// </summary>
        Editor_Product_MissingMixProduct = 6022,
        Editor_Product_AppliedProductsCyclicDependency = 6023,
        Editor_Non_Product_Unit_Id = 6024,
        Editor_Product_ProductHasBeenDeleted = 6025,
        Editor_Dataset_InvalidDatasetKey = 6026,
        Editor_Dataset_InvalidSequenceNumber = 6027,
        Editor_MergeFields_FieldUpdating = 6028,
        Editor_DatasetData_Deleted = 6029,
        Editor_DatasetData_InvalidYear = 6030,

        /// <summary>
        /// Third-party connection codes take 7000–7002.
        /// </summary>
        ThirdPartyConnections_TokensRefreshError = 7000,
        ThirdPartyConnections_TokenHasInsufficientClaims = 7001,
        ThirdPartyConnections_CnhAccountBusy = 7002,

        /// <summary>
        /// Tracing codes take 8000–8002, and 8002 is a no-error value.
        /// </summary>
        Tracing_NothingToTrace = 8000,
        Tracing_EnqueueTracingPartiallySuccessful = 8001,
        Tracing_NoError = 8002,

        /// <summary>
        /// Shape-import codes continue straight after tracing at 8003–8007 instead of starting a
        /// new block.
        /// </summary>
        ImportShape_TooManyShapeFilesInArchive = 8003,
        ImportShape_NoAreaBasedGeometriesFound = 8004,
        ImportShape_BoundaryInvalid = 8005,
        ImportShape_BoundaryTooLarge = 8006,
        ImportShape_TemporaryFileDeleted = 8007,

        /// <summary>
        /// 8200 is the highest value, and the trailing comma lets members be appended below it.
        /// </summary>
        Security_Bearer_Invalid_Hmac_Key = 8200,
    }
}
