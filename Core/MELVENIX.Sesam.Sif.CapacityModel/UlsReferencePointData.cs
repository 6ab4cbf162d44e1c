using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// The reference points a stress-line walk out from the axis passes, in walking order.
/// </summary>
public class UlsReferencePointData
{
    private readonly List<Point> _referencePoints = new();

    public IReadOnlyList<Point> ReferencePoints => _referencePoints;

    /// <summary>
    /// Adds the point unless it is missing or already recorded.
    /// </summary>
    public bool TryAddReferencePoint(Point point)
    {
        if (point == null || _referencePoints.Contains(point))
            return false;
        _referencePoints.Add(point);
        return true;
    }
}
