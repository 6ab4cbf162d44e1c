namespace MELVENIX.Sesam.SifApi.Core;

/// <summary>
/// A point (or vector) in 3-D space with an id and a type telling what it stands for.
/// </summary>
public class Point
{
    /// <summary>What a point stands for.</summary>
    public enum PointType
    {
        None,
        Any, AreaUnit, BeamOrientation, Coordinate, Created, Delta, Eccentricity, ElementCorner, 
        ElementEdge, FiniteElement, Independent, LocalAxis, NoPointType, NodalEccentricity, Node, 
        NodeDelta, OffSet, OrientationPoint, Position, Regular, 
        SecondOrderElementChordMidIntForQuadrilateral, SecondOrderElementChordMidIntForTriangle, 
        UnitDomainAreaCoordinates, UnitDomainCartesianCoordinates, Unknown, VN, Vector, ZeroEccentricity
    }

    public Point() : this(0, 0.0, 0.0, 0.0) { }

    public Point(double x, double y, double z) : this(0, x, y, z) { }

    /// <summary>A point in the x-y plane (z = 0), e.g. area coordinates of a triangle.</summary>
    public Point(double x, double y) : this(0, x, y, 0.0) { }

    /// <summary>A point with the coordinates xyz[0..2].</summary>
    public Point(int idIn, double[] xyz) : this(idIn, xyz[0], xyz[1], xyz[2]) { }

    public Point(int idIn, double xIn, double yIn, double zIn, PointType typeIn = PointType.None)
    {
        Id = idIn;
        X = xIn;
        Y = yIn;
        Z = zIn;
        Type = typeIn;
    }

    public int Id { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
    public PointType Type { get; set; }

    /// <summary>The coordinates as a new array { X, Y, Z }.</summary>
    public double[] Xyz => [X, Y, Z];

    public void UpdatePointId(int id) => Id = id;

    /// <summary>A copy of another point (id, coordinates and type).</summary>
    public Point(Point other) : this(other.Id, other.X, other.Y, other.Z, other.Type) { }

    public void UpdatePoint(int id, double x, double y, double z)
    {
        Id = id;
        X = x;
        Y = y;
        Z = z;
    }

    public void UpdatePointWithIncrement(double dx, double dy, double dz) => AddToPoint(dx, dy, dz);

    /// <summary>Turns the point half a turn about the y axis: (x, y, z) becomes (-x, y, -z).</summary>
    public void RotatePointAroundYAxis180Degrees()
    {
        X = -X;
        Z = -Z;
    }

    /// <summary>Adds the coordinates to this point (e.g. to sum points before AveragePoint).</summary>
    public void AddToPoint(double x, double y, double z)
    {
        X += x;
        Y += y;
        Z += z;
    }

    /// <summary>Divides the coordinates by the number of points summed into this one.</summary>
    public void AveragePoint(int numberOfPoints)
    {
        X /= numberOfPoints;
        Y /= numberOfPoints;
        Z /= numberOfPoints;
    }

    public static string ToString(Point point) =>
        point == null ? "null" : string.Create(CultureInfo.InvariantCulture, $"Id = {point.Id}, X = {point.X}, Y = {point.Y}, Z = {point.Z}, Type = {point.Type}");

    public override string ToString() => ToString(this);
}
