using MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks.CrossSection;
using MELVENIX.Sesam.Sif.Json;

namespace Tests.CodeCheck;

/// <summary>
/// 140's general section of a flat-bar stiffener, built by 008's SectionBar through 039's native
/// marshalling (its stand-in stubs/SectionsNative), on a 100 x 10 mm bar computed by hand.
/// </summary>
public class SectionPropertiesTests
{
    [Fact]
    public void FlatBarGeneralSectionHasTheRectangleProperties()
    {
        const double H = 0.1, B = 0.01;
        var spi = new SectionParametersIndependent { Height = H, Width = B };
        var general = MethodsBar.ComputeGeneralSection(spi);

        Assert.Equal(1e-3, general.Area, 12);
        Assert.Equal(8.3333e-7, general.Iy, 10); // b h^3 / 12
        Assert.Equal(8.3333e-9, general.Iz, 12); // h b^3 / 12
        Assert.Equal(3.1233e-8, general.Ix, 11); // h b^3 (1/3 - 0.21 b/h (1 - (b/h)^4 / 12))
        Assert.Equal(1.66667e-5, general.Wymin, 10); // b h^2 / 6
        Assert.Equal(1.25e-5, general.Sy, 12); // b h^2 / 8 above the neutral axis
        Assert.Equal(2.5e-5, general.Wpy, 12); // b h^2 / 4
        Assert.Equal(6.6667e-4, general.Sharz, 8); // Iy b / Sy
        Assert.Equal(0.0, general.Shceny);
        // Polar moment about the toe: Iy + Iz + A (h/2)^2
        Assert.Equal(3.34167e-6, CommonSectionMethods.ComputePolarMomentOfInertia(EntSectionTypes.Bar, spi, CommonSectionMethods.GetSectionGeneralParameters(general)), 10);
    }
}
