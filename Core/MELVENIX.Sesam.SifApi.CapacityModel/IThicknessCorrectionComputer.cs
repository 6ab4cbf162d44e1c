/*
 * Interface for computing thickness correction factors from correction data. After an update, the
 * factors, the thickness at each middle-plane point and the points themselves are read back
 * through its properties.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface IThicknessCorrectionComputer
{
    double[] ThicknessCorrectionFactors { get; }

    double[] ThicknessAtEachPointInTheMiddlePlane { get; }

    List<Point> MiddlePlaneResultPoints { get; }

    void UpdateThicknessCorrectionFactors(IThicknessCorrectionData thicknessCorrectionData);
}
