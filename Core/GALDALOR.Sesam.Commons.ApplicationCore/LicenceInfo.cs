namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    /// <summary>
    /// Represents license information containing details about a specific licence key, its availability, expiration date,
    /// warning messages, warning level, entitlement ID, and customer name.
    /// </summary>
    public class LicenceInfo
    {
        private readonly bool isAvailable;

        /// <summary>
        /// Implemented constructor.
        /// </summary>
        /// <param name="licenceKey"></param>
        /// <param name="isAvailable"></param>
        /// <param name="expirationDate"></param>
        /// <param name="warningMessage"></param>
        /// <param name="warningLevel"></param>
        /// <param name="entitlementId"></param>
        /// <param name="customerName"></param>
        public LicenceInfo(
            string licenceKey,
            bool isAvailable,
            DateTime expirationDate,
            string warningMessage,
            LicenceWarningLevel warningLevel,
            string? entitlementId = null,
            string? customerName = null)
        {
            LicenceKey = licenceKey;
            this.isAvailable = isAvailable;
            // An Unspecified kind is taken as already UTC and is not shifted; only Local values
            // are converted.
            ExpirationDate = NormaliseExpirationDateToUtc(expirationDate);
            WarningMessage = warningMessage;
            WarningLevel = warningLevel;
            EntitlementId = entitlementId;
            CustomerName = customerName;
        }

        /// <summary>
        /// Converts the given <see cref="DateTime"/> value to the Coordinated Universal Time (UTC) format.
        /// If the value is already in UTC format, no conversion is performed.
        /// </summary>
        /// <param name="dateTime">The <see cref="DateTime"/> value to be converted to UTC.</param>
        /// <returns>A <see cref="DateTime"/> value in UTC format.</returns>
        public static DateTime NormaliseExpirationDateToUtc(DateTime dateTime)
        {
            return dateTime.Kind switch
            {
                DateTimeKind.Unspecified => DateTime.SpecifyKind(dateTime, DateTimeKind.Utc),
                DateTimeKind.Utc => dateTime,
                _ => dateTime.ToUniversalTime()
            };
        }

        /// <summary>
        /// The licence expiration date in UTC format.
        /// </summary>
        public DateTime ExpirationDate { get; }

        /// <summary>
        /// Indicates whether the license is available or not.
        /// It's based on the value of the isAvailable property and the ExpirationDate property,
        /// which checks that the expiration date is not earlier than the current date and time (in UTC).
        /// </summary>
        public bool IsAvailable => isAvailable && ExpirationDate >= DateTime.UtcNow;

        /// <summary>
        /// Allows the users to access the licence key associated with the LicenceInfo object.
        /// </summary>
        public string LicenceKey { get; }

        /// <summary>
        /// Allows the users to access the warning message associated with the LicenceInfo object.
        /// </summary>
        public string WarningMessage { get; }

        /// <summary>
        /// Allows the users to access the warning level associated with the LicenceInfo object.
        /// </summary>
        public LicenceWarningLevel WarningLevel { get; }

        /// <summary>
        /// Identifies the licence in the current licensing account uniquely.
        /// </summary>
        public string? EntitlementId { get; }

        /// <summary>
        /// The customer name.
        /// </summary>
        public string? CustomerName { get; }
    }
}
