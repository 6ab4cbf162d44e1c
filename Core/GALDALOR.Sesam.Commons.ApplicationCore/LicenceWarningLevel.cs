/*
 * Severity levels for licence warnings, from None through Error, plus Highlighted.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore {
    public enum LicenceWarningLevel {
        None,
        Info,
        Warning,
        Error,
        Highlighted
    }
}
