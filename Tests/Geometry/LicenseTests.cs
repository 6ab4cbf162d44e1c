/*
 * With the static License.Checker cleared, License.Check on the hydrostatic analysis key throws a
 * LicenseException with a fixed message.
 */
using GALDALOR.Sesam.Commons.Core;
using Xunit;

namespace Tests.Geometry;

public class LicenseTests
{
    [Fact]
    public void CheckRefusesEveryKeyWhileNoCheckerIsSet()
    {
        License.Checker = null;

        var e = Assert.Throws<LicenseException>(() => License.Check(LicenseKeys.HydrostaticAnalysis));
        Assert.Equal("No license checker available", e.Message);
    }
}
