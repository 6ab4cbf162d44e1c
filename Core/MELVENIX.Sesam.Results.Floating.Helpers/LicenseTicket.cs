namespace MELVENIX.Sesam.Results.Floating.Helpers;

/// <summary>
/// Represents a license ticket for accessing features.
/// </summary>
internal record LicenseTicket(long Handle, string FeatureName);
