/*
 * Calls LicenseService.TrySetAllExpirationDates directly, always in Lease mode with an empty third
 * date, through a helper that builds a FeatureInfo from an SLA string and turns an optional lease
 * end into Unix seconds. Each test then checks the returned flag, the check result, and the error
 * code or dates that the call writes onto the FeatureInfo.
 */
using MELVENIX.One.Licensing.Thales;
using MELVENIX.One.Licensing.Thales.Enums;

namespace Tests.Licensing;

/// <summary>
/// The rules LicenseService applies to a feature the licence source reports: lease expiry and the
/// product's release date against the licence's SLA date.
/// </summary>
public class LicenceRulesTests
{
    private static (bool Passed, LicenseCheckResult Result, FeatureInfo Info) Check(string releaseDate, DateTime? leaseEnd, string slaDate)
    {
        var info = new FeatureInfo { LicenseVendorInformation = slaDate };
        // A null lease end becomes an empty death-time string. Otherwise the lease end's distance
        // from CommonConstants.UnixEpoch is cut to whole seconds, so one hour ago gives a number
        // about 3600 below the current one.
        var deathTime = leaseEnd is { } end ? ((long)(end - CommonConstants.UnixEpoch).TotalSeconds).ToString() : "";
        var passed = new LicenseService().TrySetAllExpirationDates(releaseDate, deathTime, "", info, out var result, LicenseMode.Lease);
        return (passed, result, info);
    }

    [Fact]
    public void ExpiredLeaseIsRefused()
    {
        // The release date lies before the SLA date, so only the past lease end causes the Expired
        // refusal.
        var (passed, result, info) = Check("2026-01-01", DateTime.UtcNow.AddHours(-1), "SLA=2027-01-01");
        Assert.False(passed);
        Assert.Equal(LicenseCheckResult.Expired, result);
        Assert.Equal(LicensingErrorCode.LicenseExpired, info.ErrorStatusCode);

        var (running, runningResult, runningInfo) = Check("2026-01-01", DateTime.UtcNow.AddDays(3), "SLA=2027-01-01");
        Assert.True(running);
        Assert.Equal(LicenseCheckResult.Available, runningResult);
        // With a lease three days ahead, the date after "SLA=" is parsed into SlaExpirationDate
        // and the full expiration date is expected to equal the lease date.
        Assert.Equal(new DateTime(2027, 1, 1), runningInfo.SlaExpirationDate);
        Assert.Equal(runningInfo.LeaseExpirationDate, runningInfo.FullExpirationDate);
    }

    [Fact]
    public void ReleaseDateAfterTheSlaDateIsRefused()
    {
        // The release date carries the same "SLA=" prefix as the licence value and lies one day
        // past the SLA date. No lease is given, so the version check alone refuses it.
        var (passed, result, info) = Check("SLA=2026-06-02", null, "SLA=2026-06-01");
        Assert.False(passed);
        Assert.Equal(LicenseCheckResult.NotAvailable, result);
        Assert.Equal(LicensingErrorCode.LicenseVersionNotHighEnough, info.ErrorStatusCode);

        // A release on the SLA date itself is still covered.
        Assert.True(Check("2026-06-01", null, "SLA=2026-06-01").Passed);
    }
}
