using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using GALDALOR.Sesam.Commons.ConceptCore;
using Xunit;

namespace Tests.Geometry;

public class EntitlementServiceTests
{
    [Fact]
    public void LicenceThatTheLicensingRefusesIsNotOccupiedAndReportsItsLocalizedError()
    {
        var service = new EntitlementService(new XmlLocalizationService { LocalizationFolder = "Localization" });

        var refusal = Assert.Throws<LicenceException>(() => service.OccupyLicence("HydroD", true));

        Assert.EndsWith("could not be checked (LicenseModeNotSet).", refusal.Message);
        Assert.False(service.HasOccupiedLicence("HydroD"));
    }
}

/// <summary>The licence check of the application against the refusing licence source (product "Sesam" in standalone mode).</summary>
[Collection("Licensing")]
public class EntitlementServiceCheckTests(Tests.Licensing.LicensingEnvironment environment)
{
    [Fact]
    public void LicenceCheckThatTheLicensingRefusesGivesTheNotAvailableWarning()
    {
        environment.WriteProductConfiguration("Sesam", "<LicenceMode>Standalone</LicenceMode>");
        var service = new EntitlementService(new XmlLocalizationService { LocalizationFolder = "Localization" });

        var licence = service.CheckLicence("HydroD");

        Assert.False(licence.IsAvailable);
        Assert.Equal((LicenceWarningLevel.Warning, "No HydroD licence is available."), (licence.WarningLevel, licence.WarningMessage));
        // The login reaches the licence source, which has no such feature (not the unset licence mode).
        Assert.EndsWith("(FeatureNotAvailable).", Assert.Throws<LicenceException>(() => service.OccupyLicence("HydroD", true)).Message);
    }
}
