/*
 * Holds an error message with its ErrorType, plus an optional numeric code and details.
 */
namespace MELVENIX.One.Licensing.Thales.LicenseManager.ViewModels
{
    public class LicenceErrorMessage
    {
        public string ErrorMessage { get; set; } = string.Empty;
        public ErrorType ErrorType { get; set; }
        public int? ErrorCode { get; set; }
        public string? Details { get; set; }
    }
}
