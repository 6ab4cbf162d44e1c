using System;
using MELVENIX.One.Licensing.Thales.Enums;

namespace MELVENIX.One.Licensing.Thales;

/// <summary>
/// Contains information about a specific feature/license from Thales SCP.
/// </summary>
public class FeatureInfo
{
	/// <summary>
	/// Gets the name of the feature.
	/// </summary>
	public string Name { get; init; } = string.Empty;

	/// <summary>
	/// Gets the version of the feature.
	/// </summary>
	public string Version { get; init; } = string.Empty;

	/// <summary>
	/// Gets the entitlement identifier associated with this feature.
	/// </summary>
	public string EntitlementId { get; set; } = string.Empty;

	/// <summary>
	/// Gets the vendor-defined private information.
	/// </summary>
	public string PrivateVendorInformation { get; set; } = string.Empty;

	/// <summary>
	/// Gets the vendor-defined public information.
	/// </summary>
	public string PublicVendorInformation { get; set; } = string.Empty;

	/// <summary>
	/// Gets the license vendor information.
	/// </summary>
	public string LicenseVendorInformation { get; set; } = string.Empty;

	/// <summary>
	/// Gets the activation identifier.
	/// </summary>
	public string ActivationId { get; set; } = string.Empty;

	/// <summary>
	/// Gets the license type mode.
	/// </summary>
	public LicenseMode LicenseType { get; set; } = LicenseMode.Unknown;

	/// <summary>
	/// Gets the lease expiration date in UTC.
	/// </summary>
	public DateTime LeaseExpirationDate { get; set; } = new(DateTime.MinValue.Ticks, DateTimeKind.Utc);
	
	/// <summary>
	/// Like LeaseExpirationDate, this defaults to DateTime.MinValue in UTC, so a default value
	/// means no date was set.
	/// </summary>
	public DateTime FullExpirationDate { get; set; } = new(DateTime.MinValue.Ticks, DateTimeKind.Utc);
	
	/// <summary>
	/// Uses the same MinValue UTC default to mark that no value is present.
	/// </summary>
	public DateTime SlaExpirationDate { get; set; } = new(DateTime.MinValue.Ticks, DateTimeKind.Utc);
	
	/// <summary>
	/// Gets the error status code.
	/// </summary>
	public LicensingErrorCode ErrorStatusCode { get; set; }
	
	/// <summary>
	/// Gets the error status message.
	/// </summary>
	public string ErrorStatusMessage { get; set; } = string.Empty;

	/// <summary>
	/// Gets the Thales SCP error code.
	/// </summary>
	public int ThalesErrorCode { get; set; }

	/// <summary>
	/// Gets the network server address for cloud licenses.
	/// </summary>
	public string NetworkServer { get; set; } = string.Empty;

	/// <summary>
	/// Gets the total number of cloud licenses available.
	/// </summary>
	public int TotalCloudLicensesAvailable { get; set; }

	/// <summary>
	/// Gets the total number of cloud licenses currently in use.
	/// </summary>
	public int TotalCloudLicensesInUse { get; set; }

	/// <summary>
	/// The name of the company holding the license
	/// </summary>
	public string CustomerName { get; set; } = string.Empty;
	
	/// <summary>
	/// Kept as a string. SearchFingerprints and AddFingerprintAsync take the customer ID as a Guid,
	/// so callers need to parse it first.
	/// </summary>
	public string CustomerIdentifier { get; set; } = string.Empty;
}
