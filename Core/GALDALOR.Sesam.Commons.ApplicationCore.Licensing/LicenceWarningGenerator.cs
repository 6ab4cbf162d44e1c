/*
 * Maps a licence check result and an expiry time to a warning level and a localized message,
 * formatting through the owning ILocalizable. NotAvailable yields Warning. Library mismatches,
 * system errors and any unlisted result yield Error with ErrorMessage. Available yields
 * Highlighted when fewer than 20 whole days remain, and otherwise None with no message. The expiry
 * wording is built in English and passed in as a format argument.
 */
using MELVENIX.One.Licensing.Thales.Enums;

namespace GALDALOR.Sesam.Commons.ApplicationCore.Licensing;

public class LicenceWarningGenerator
{
    /// <summary>
    /// In days: a warning starts once fewer than this many whole days remain.
    /// </summary>
    private const int ExpirationWarningTime = 20;

    private readonly ILocalizable localizableParent;
    private readonly string versionNumberString;

    public LicenceWarningGenerator(ILocalizable localizableParent, string versionNumberString)
    {
        this.localizableParent = localizableParent;
        this.versionNumberString = versionNumberString;
    }

    /// <summary>
    /// expirationDate must be in UTC, because it is compared with DateTime.UtcNow.
    /// </summary>
    public (LicenceWarningLevel warningLevel, string? warningMessage) GetWarningLevelAndMessage(string licenceKey, DateTime expirationDate, LicenseCheckResult licenseCheckResult)
    {
        if (licenseCheckResult == LicenseCheckResult.NotAvailable)
        {
            string message = GetFormatedLocalisedMessage(
                EntitlementService.LocalizationKeys.LicenceNotAvailableMessage,
                licenceKey);
            return (LicenceWarningLevel.Warning, message);
        }

        if (licenseCheckResult == LicenseCheckResult.ProductLibraryMismatch ||
            licenseCheckResult == LicenseCheckResult.SystemError ||
            licenseCheckResult == LicenseCheckResult.FeatureLibraryMismatch)
        {
            string message = GetFormatedLocalisedMessage(
                EntitlementService.LocalizationKeys.ErrorMessage,
                licenceKey, versionNumberString, licenseCheckResult.ToString());

            return (LicenceWarningLevel.Error, message);
        }

        if (licenseCheckResult == LicenseCheckResult.Available)
        {
            string? message = GenerateExpirationWarningMessage(licenceKey, expirationDate);
            if (message != null)
            {
                return (LicenceWarningLevel.Highlighted, message);
            }

            return (LicenceWarningLevel.None, null);
        }


        // Any result not handled above ends in the same Error outcome.
        string defaultMessage = GetFormatedLocalisedMessage(
            EntitlementService.LocalizationKeys.ErrorMessage,
            licenceKey, versionNumberString, licenseCheckResult.ToString());
        return (LicenceWarningLevel.Error, defaultMessage);
    }

    /// <summary>
    /// Returns null when no warning is due. With 2.5 days left, daysLeft is 2 and TotalHours is 60;
    /// 60 % 24 = 12, giving "2 days, 12 hours". At 19.9 days the value truncates to 19 and warns,
    /// while 20.0 returns null. An expiry now or in the past passes "expired" in place of a
    /// duration.
    /// </summary>
    private string? GenerateExpirationWarningMessage(string licenceKey, DateTime expirationDate)
    {
        TimeSpan timeRemaining = expirationDate - DateTime.UtcNow;

        if (timeRemaining.TotalMilliseconds <= 0)
        {
            return GetNearExpiryMessage(licenceKey, "expired");
        }

        // The cast drops partial days.
        int daysLeft = (int)Math.Max(timeRemaining.TotalDays, 0);

        if (daysLeft >= ExpirationWarningTime)
        {
            return null;
        }

        // Less than an hour left is reported as a fixed phrase rather than as "0 hours".
        if (timeRemaining.TotalHours < 1)
        {
            return GetNearExpiryMessage(licenceKey, "less than an hour");
        }

        int hoursRemaining = (int)timeRemaining.TotalHours % 24;
        string timeString = BuildTimeString(daysLeft, hoursRemaining);
        return GetNearExpiryMessage(licenceKey, timeString);
    }

    /// <summary>
    /// Zero parts are left out and units are singular for 1, so 1 day and 0 hours gives "1 day".
    /// </summary>
    private string BuildTimeString(int daysLeft, int hoursRemaining)
    {
        List<string> parts = [];

        if (daysLeft > 0)
        {
            string dayUnit = daysLeft == 1 ? "day" : "days";
            parts.Add($"{daysLeft} {dayUnit}");
        }

        if (hoursRemaining > 0)
        {
            string hourUnit = hoursRemaining == 1 ? "hour" : "hours";
            parts.Add($"{hoursRemaining} {hourUnit}");
        }

        if (parts.Count == 0)
        {
            return "less than an hour";
        }

        return string.Join(", ", parts);
    }

    /// <summary>
    /// Virtual so that a subclass can supply messages without using the parent's localization.
    /// </summary>
    protected virtual string GetFormatedLocalisedMessage(object key, params object[] args)
    {
        return localizableParent.FormatLocalizedString(key, args);
    }

    /// <summary>
    /// Arguments are the key, the version string and the time text.
    /// </summary>
    private string GetNearExpiryMessage(string licenceKey, string timeString)
    {
        return GetFormatedLocalisedMessage(
            EntitlementService.LocalizationKeys.NearExpiryMessage,
            licenceKey, versionNumberString, timeString);
    }
}
