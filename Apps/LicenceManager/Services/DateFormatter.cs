/*
 * Turns a licence expiry time into a translated status text: perpetual, days left, hours left, or
 * not licensed.
 */
using System;
using System.Globalization;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Services
{
    public static class DateFormatter
    {
        public static string FormatExpiryDate(DateTime expiryDate)
        {
            var now = DateTime.UtcNow;
            // Subtraction ignores DateTime.Kind, so the counts are in UTC terms only when
            // expiryDate is UTC.
            var daysUntilExpiry = (expiryDate - now).TotalDays;
            var hoursUntilExpiry = (expiryDate - now).TotalHours;
            var floorDaysUntilExpiry = Math.Floor(daysUntilExpiry);

            if (daysUntilExpiry >= 0)
            {
                // Check if the license has 100 or more years until expiry
                if (daysUntilExpiry / 365.24 >= 100)
                {
                    return TranslationManager.Translate("Perpetual");
                }

                // If expiry is 3.5 days away, hours is 84, so the text is "ExpiresIn" with "3". If
                // it is 20 hours away, the text is "ExpiresInHours" with "20" plus the time.
                // Exactly 24 hours also takes the hours branch.
                return hoursUntilExpiry > 24 ? TranslationManager.Translate("ExpiresIn", floorDaysUntilExpiry.ToString(CultureInfo.InvariantCulture), expiryDate.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture)) : TranslationManager.Translate("ExpiresInHours", Math.Floor(hoursUntilExpiry).ToString(CultureInfo.InvariantCulture), expiryDate.ToString("dd-MMM-yyyy HH:mm", CultureInfo.InvariantCulture));
            }
            else
            {
                // Any negative difference, even one second past expiry, lands here.
                return TranslationManager.Translate("NotLicensed");
            }
        }
    }
}
