/*
 * Column-name constants shared by the database code, so commands and readers refer to each field
 * through one name instead of repeating string literals. Because they are const, each value is
 * copied into every assembly that uses it at compile time. A changed value therefore reaches
 * callers only after they are rebuilt.
 */
namespace BrateRel.Common.Database
{
    public class CommonDbStrings
    {
        /// <summary>
        /// Each value is the exact column or parameter name that the database code matches against.
        /// Editing a value changes what callers send and read, not just a label.
        /// </summary>
        public const string DATE_CREATED = "DateCreated";
        public const string IS_ENABLED = "IsEnabled";
        public const string IS_DELETED = "IsDeleted";
        public const string IS_PENDING = "IsPending";
        public const string IS_RELEASED = "IsReleased";
        public const string DATE_MODIFIED = "DateModified";
        public const string SIZE = "Size";
        public const string NAME = "Name";
        public const string DESCRIPTION = "Description";
        public const string IS_ACTIVE = "IsActive";
        public const string ACCOUNT_ID = "AccountId";
        public const string PHYSICAL_TYPE_ID = "PhysicalTypeId";
        public const string PHYSICAL_SOURCE_ID = "PhysicalSourceId";
        public const string ALIAS = "Alias";
        public const string START_DATE = "StartDate";
        public const string STOP_DATE = "StopDate";
        public const string END_DATE = "EndDate";
        public const string EXPIRATION_DATE = "ExpirationDate";
        public const string VERSION_TIMESTAMP = "VersionTimestamp";
        public const string ORIGINAL_CREATION_DATE = "OriginalCreationDate";
        public const string BOUNDING_REGION = "BoundingRegion";
        public const string BOUNDING_REGION_WKT = "BoundingRegionWkt";
        public const string GEOMETRY_COLLECTION_WKT = "GeometryCollectionWkt";
        public const string POINT_WKT = "PointWkt";
        public const string IMPLEMENT_ID = "ImplementId";
        public const string OPERATION_ID = "OperationId";
        public const string OPERATION_TYPE_ID = "OperationTypeId";
        public const string PRODUCT_TYPE_ID = "ProductTypeId";
        public const string DATA_DEFINITION_ID = "DataDefinitionId";
        public const string DIMENSION_ID = "DimensionId";
        public const string TOTAL_DIMENSION_ID = "TotalDimensionId";
        public const string UNIT_DIMENSION_SYMBOL_ID = "UnitDimensionSymbolId";
        public const string UNIT_ID = "UnitId";
        public const string SYMBOL = "Symbol";
        public const string IS_RETIRED = "IsRetired";
        public const string IS_PREFERRED = "IsPreferred";
        public const string SYSTEM_OF_MEASURE_ID = "SystemOfMeasureId";
        public const string UNIQUE_NAME = "UniqueName";
        public const string DATASET_ID = "DatasetId";
        public const string ATTRIBUTE_ID = "AttibuteId";
        public const string ORDER = "Order";
        public const string WATERMARK = "Watermark";
        public const string MEDIA_FILE_ID = "MediaFileId";
        public const string MEDIA_FILE_NAME = "MediaFileName";
        public const string ORIGINAL_MEDIA_FILE_NAME = "OriginalMediaFileName";
        public const string TOTAL_FILE_STORAGE_SIZE = "TotalFileStorageSize";
        public const string AREA = "Area";
        public const string IS_EXTERNAL_DATA_AVAILABLE = "IsExternalDataAvailable";
        /// <summary>
        /// The four bounding-box names form a set of minimum and maximum X and Y columns. They are
        /// separate from BOUNDING_REGION and BOUNDING_REGION_WKT above.
        /// </summary>
        public const string BOUNDING_BOX_MIN_X = "BoundingBoxMinX";
        public const string BOUNDING_BOX_MAX_X = "BoundingBoxMaxX";
        public const string BOUNDING_BOX_MIN_Y = "BoundingBoxMinY";
        public const string BOUNDING_BOX_MAX_Y = "BoundingBoxMaxY";

        public const string YEAR = "Year";

        public const string UNIQUE_STRING = "UniqueString";
        public const string UNIQUE_ID = "UniqueId";

        /// <summary>
        /// USERNAME and the protected USER_NAME further down differ only in the case of one letter,
        /// and both exist side by side.
        /// </summary>
        public const string USERNAME = "Username";
        public const string EMAIL = "Email";

        public const string VALUE = "Value";

        public const string SERIAL_NUMBER = "SerialNumber";
        public const string ACTIVATION_DATE = "ActivationDate";

        public const string DEALER_ID = "DealerId";

        public const string THRESHOLD = "Threshold";

        public const string FIELD_ID = "FieldId";

        public const string MESSAGE = "Message";

        /// <summary>
        /// Being protected, this name can be used only inside classes derived from CommonDbStrings.
        /// Public callers see USERNAME instead.
        /// </summary>
        protected const string USER_NAME = "UserName";
    }
}
