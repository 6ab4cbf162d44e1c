using System;

namespace MELVENIX.Sesam.Results.Floating.Helpers;

/// <summary>
/// Represents the result of a license validation check.
/// </summary>
/// <param name="HasValidLicense">Indicates whether a valid license was found.</param>
/// <param name="Message">A message describing the license check result.</param>
/// <param name="Exception">The exception that occurred during license checking, if any.</param>
internal record LicenseCheckResult(bool HasValidLicense, string Message, Exception? Exception = null);
