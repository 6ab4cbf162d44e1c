/*
 * Checks whether a licence for FLS Accumulation is available and caches the outcome until it is
 * reset. ValidateFlsAccumulationLicense is the entry point. If the entry assembly is named
 * SesamWindManager it reports an override; otherwise it tries the FLS Accumulation feature, then
 * the WIND feature, through a LicenseService that is configured on first use. ResetLicenseCache
 * clears the stored result so the next call checks again.
 */
using System.Reflection;
using MELVENIX.One.Licensing.Thales;

namespace MELVENIX.Sesam.Results.Floating.Helpers;

/// <summary>
/// Provides licensing functionality for SeScore FLS Accumulation.
/// </summary>
internal static class LicenseChecker
{
	#region Static members

	#region Fields
	/// <summary>
	/// Created on first use, with licence mode read from the configuration file for the Sesam
	/// product.
	/// </summary>
	private static readonly Lazy<LicenseService> LicensingServiceInstance = new Lazy<LicenseService>(() => InitializeLicensingService());
	/// <summary>
	/// The executing assembly's last write time is computed once and passed as the release date on
	/// every login.
	/// </summary>
	private static readonly Lazy<DateTime> ProductReleaseDate = new Lazy<DateTime>(() => GetProductReleaseDate());

	private const string SwimAssemblyName = "SesamWindManager";
	private const string Product = "Sesam";
	private const string SwimLicenseName = "WIND";
	private const string FlsAccLicenseName = "SCORE_FLSACCUMULATION";
	private const string LicenseOkMessage = "Licence check OK.";
	private const string LicenseOverrideMessage = "Licence check override";
	private const string LicenseErrorMessage = $"No valid licence found for FLS Accumulation.";
	/// <summary>
	/// Only successful results are ever stored here, because a failed combined check throws before
	/// the assignment.
	/// </summary>
	private static (bool, string)? cachedLicenseResult;
	private static readonly object LockObject = new object();
	#endregion fields

	#region Properties
	private static LicenseService LicensingService => LicensingServiceInstance.Value;
	#endregion Properties

	#region Methods

	internal static (bool, string) ValidateFlsAccumulationLicense()
	{
		// The unlocked read is a fast path. The repeated check inside the lock stops two threads
		// that arrive together from both contacting the licence service.
		if (cachedLicenseResult != null && cachedLicenseResult.Value.Item1)
		{
			return cachedLicenseResult.Value;
		}

		lock (LockObject)
		{
			if (cachedLicenseResult != null && cachedLicenseResult.Value.Item1)
			{
				return cachedLicenseResult.Value;
			}

			var result = Assembly.GetEntryAssembly()?.GetName().Name == SwimAssemblyName
				? (true, LicenseOverrideMessage)
				: HandleCombinedLicenseCheck(FlsAccLicenseName, SwimLicenseName);
			cachedLicenseResult = result;
			return result;
		}
	}

	/// <summary>
	/// From SWIM GUI we need to re-read license after the End Products/Core Capability/Additional Features Pages
	/// that have changed the application behaviour after opening the Results form.
	/// </summary>
	internal static void ResetLicenseCache()
	{
		lock (LockObject)
		{
			cachedLicenseResult = null;
		}
	}

	private static (bool, string) HandleCombinedLicenseCheck(string priorityLicense, string fallbackLicense)
	{
		var priorityResult = ValidateLicense(priorityLicense);
		if (priorityResult.HasValidLicense)
		{
			return (true, LicenseOkMessage);
		}

		var swimResult = ValidateLicense(fallbackLicense);
		if (swimResult.HasValidLicense)
		{
			return (true, LicenseOkMessage);
		}

		// Neither licence is valid, so the priority feature's error is rethrown first, then the
		// fallback's. A generic ApplicationException is thrown only when neither check captured an
		// exception.
		if (priorityResult.Exception != null)
		{
			throw priorityResult.Exception;
		}

		if (swimResult.Exception != null)
		{
			throw swimResult.Exception;
		}

		throw new ApplicationException(LicenseErrorMessage);
	}

	private static LicenseCheckResult ValidateLicense(string featureName)
	{
		try
		{
			// Logging in and straight back out proves a licence can be obtained without keeping it
			// checked out.
			LicensingService.LogOut(LicensingService.LogIn(featureName, ProductReleaseDate.Value));

			return new LicenseCheckResult(true, $"{featureName} licence check OK.", null);
		}
		catch (LicensingException le)
		{
			var message = $"We could not detect a licence for {Product}/{featureName}. Reason: {le.Message}. Code: {le.ErrorCode}.";
			return new LicenseCheckResult(false, message, le);
		}
		catch (Exception e)
		{
			var message = $"We could not detect a licence for {featureName}. Reason: {e.Message}.";
			return new LicenseCheckResult(false, message, e);
		}
	}

	private static LicenseService InitializeLicensingService()
	{
		var service = new LicenseService();
		service.ConfigureLicenseModeFromConfigurationFile(Product, false);
		return service;
	}

	private static DateTime GetProductReleaseDate()
	{
		return File.GetLastWriteTime(Assembly.GetExecutingAssembly().Location);
	}

	#endregion Methods
	#endregion Static members
}
