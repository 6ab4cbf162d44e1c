using MELVENIX.One.Licensing.Thales;

namespace Tests.Licensing;

/// <summary>
/// The licence gates of the products (product "Sesam"), against the refusing licence source: the
/// check stays in force and reports why.
/// </summary>
[Collection("Licensing")]
public class EntitlementCheckTests(LicensingEnvironment environment)
{
    private void WriteSesamConfiguration() =>
        environment.WriteProductConfiguration("Sesam", "<LicenceMode>Standalone</LicenceMode>");

    [Fact]
    public void CoreFeatureCheckThrowsWhenNoMappedLicenceIsAvailable()
    {
        WriteSesamConfiguration();

        var refused = Assert.Throws<MELVENIX.Sesam.Core.Entitlement.LicenseException>(() =>
            MELVENIX.Sesam.Core.Entitlement.EntitlementCheck.CheckLicense("MELVENIX-RP-C203", out _));

        // The message is the one of the last licence feature tried.
        Assert.Contains("'SCORE_FLS'", refused.Message);
        Assert.Contains("Result: 'NotAvailable' | Code: 'FeatureNotAvailable'", refused.Message);

        // A feature name the map does not hold is not checked.
        MELVENIX.Sesam.Core.Entitlement.EntitlementCheck.CheckLicense("Unmapped", out var message);
        Assert.Empty(message);
    }

    [Fact]
    public async Task WindManagerCheckFailsWithTheLoginError()
    {
        WriteSesamConfiguration();

        var (success, message, days) = await MELVENIX.Sesam.Wind.Entitlement.EntitlementCheck.CheckWindManagerLicenseAsync();

        Assert.False(success);
        Assert.Equal(0, days);
        Assert.Contains("'Feature WIND is not available' | Code: 'FeatureNotAvailable'", message);
        Assert.EndsWith("Note: Licensing system cannot be reached. ", message);
    }
}
