namespace MELVENIX.One.Licensing.Thales.Enums;

/// <summary>
/// Outcome of a licence availability check.
/// </summary>
public enum LicenseCheckResult
{
    Available,
    NotAvailable,
    NetworkServerUnreachable,
    Expired,
    UsageLimitReached,
    // Reported by library checks outside this client (018 branches on them); LicenseService never returns them.
    ProductLibraryMismatch,
    FeatureLibraryMismatch,
    SystemError
}
