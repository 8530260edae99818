namespace SelnoRix.WebPlatform.Services.Contracts.Licenses
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// License is the basis of access to the performance portal.
    /// A farmer’s employees, ag consultants and equipment dealers may all need different licenses to assist the farmer’s performance portal.
    /// Our licenses primarily cover two products: AgControl 400 (AC400) and the performance portal.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class LicenseContract : BaseContract
    {
        /// <summary>
        /// Parameterless constructor kept so the serializer can create instances.
        /// </summary>
        public LicenseContract()
        {
        }

        /// <summary>
        /// Copies the four serialized fields; a null source leaves every property at its default.
        /// </summary>
        public LicenseContract(LicenseContract toCopy)
        {
            if (toCopy != null)
            {
                ProductCode = toCopy.ProductCode;

                ProductName = toCopy.ProductName;

                ActivationDate = toCopy.ActivationDate;

                ExpirationDate = toCopy.ExpirationDate;
            }
        }

        /// <summary>
        /// Gets or sets the type of product the license applies to. [LookupLicenseProduct]
        /// Reference service e.g. v3/data/lookups/enums/lookup-license-product-types
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "productCode")]
        public string ProductCode { get; set; }

        /// <summary>
        /// Gets or sets the arbitrary name assigned to the table entry.
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "productName")]
        public string ProductName { get; set; }

        /// <summary>
        /// Gets or sets the date on which the license is (or was or will be) first activated.
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "activationDate")]
        public DateTime ActivationDate { get; set; }

        /// <summary>
        /// Gets or sets the license expiration date.
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "expirationDate")]
        public DateTime ExpirationDate { get; set; }

        /// <summary>
        /// Orders by product code, then activation date, then expiration date, then product name.
        /// Null product codes and names sort as empty strings, using ordinal comparison.
        /// </summary>
        public static int CompareLicenseContracts(LicenseContract x, LicenseContract y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }

            // A null sorts before any instance and returns int.MinValue rather than -1. Callers
            // that negate this result would overflow, so compare it only against zero.
            if (x == null)
            {
                return int.MinValue;
            }

            // A non-null instance sorts after null and returns int.MaxValue.
            if (y == null)
            {
                return int.MaxValue;
            }

            var stringComparer = StringComparer.Ordinal;
            var compareResult = stringComparer.Compare(x.ProductCode ?? string.Empty, y.ProductCode ?? string.Empty);

            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = x.ActivationDate.CompareTo(y.ActivationDate);

            if (compareResult != 0)
            {
                return compareResult;
            }

            compareResult = x.ExpirationDate.CompareTo(y.ExpirationDate);

            if (compareResult != 0)
            {
                return compareResult;
            }

            // Product name is compared last, so two licences differing only by name still get a
            // stable order.
            return stringComparer.Compare(x.ProductName ?? string.Empty, y.ProductName ?? string.Empty);
        }
    }
}
