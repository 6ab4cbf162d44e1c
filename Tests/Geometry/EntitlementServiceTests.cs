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
