/*
 * Converts product release dates between text and DateTime. Parsing accepts a bare "yyyy-MM-dd"
 * date or the same date prefixed with "SLA=", and formatting always writes the bare form.
 */
using System.Globalization;

namespace MELVENIX.One.Licensing.Thales;

public static class DateUtils
{
    private const string ProductReleaseDateFormat = "yyyy-MM-dd";
    private const string ProductReleaseDateWithSlaFormat = "SLA=yyyy-MM-dd";

    public static DateTime ParseDate(string productReleaseDateString)
    {
        // The exact invariant-culture match rejects any time part or surrounding whitespace, and a
        // null input simply fails both attempts.
        if (DateTime.TryParseExact(productReleaseDateString, ProductReleaseDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var productReleaseDate)) return productReleaseDate;
        // The letters and "=" in this pattern are literal text, so only the date after "SLA=" is
        // read.
        if (DateTime.TryParseExact(productReleaseDateString, ProductReleaseDateWithSlaFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out productReleaseDate)) return productReleaseDate;

        throw new ArgumentException($"Product release date format not valid ('{productReleaseDateString}'). Expected format is '{ProductReleaseDateWithSlaFormat}' or '{ProductReleaseDateFormat}'");
    }

    public static string DateTimeToProductReleaseDateString(DateTime productReleaseDate)
    {
        // The SLA prefix is never written back, so a parsed "SLA=" string does not round-trip to
        // its original text.
        return productReleaseDate.ToString(ProductReleaseDateFormat);
    }
}
