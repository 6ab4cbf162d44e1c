/*
 * Holds a body's mass and centre of gravity, alongside a set of inertia-related properties. Mass
 * and centre of gravity live in fields. Add(position, pointMass) updates both together as a
 * mass-weighted mean, and Transform moves the centre through a Matrix3D in place.
 * TranslateMomentsOfInertia shifts the inertia terms by a translation vector, scaling each shift
 * by the current Mass, so the mass should be set before it is called.
 */
using OBBEBEX.One.Geometry;

namespace GALDALOR.Sesam.Commons;

public class MassMatrix
{
    // Private fields
    private Point3D centerOfGravity;
    private double ix;
    private double iy;
    private double iz;
    private double ixy;
    private double ixz;
    private double iyz;
    private double mass;

    // Public properties
    public double Mass { get => mass; set => mass = value; }

    public Point3D CenterOfGravity
    {
        get => centerOfGravity;
        set { }
    }

    public double Ix
    {
        get => 0;
        set { }
    }

    public double Iy
    {
        get => 0;
        set { }
    }

    public double Iz
    {
        get => 0;
        set { }
    }

    public double Ixy
    {
        get => 0;
        set { }
    }

    public double Ixz
    {
        get => 0;
        set { }
    }

    public double Iyz
    {
        get => 0;
        set { }
    }

    public double RadiusOfGyrationX { get => 0; set { } }
    public double RadiusOfGyrationY { get => 0; set { } }
    public double RadiusOfGyrationZ { get => 0; set { } }
    public double CentrifugalMomentXY { get => 0; set { } }
    public double CentrifugalMomentXZ { get => 0; set { } }
    public double CentrifugalMomentYZ { get => 0; set { } }
    public double RadiusOfGyrationAroundCenterOfGravityX { get => 0; set { } }
    public double RadiusOfGyrationAroundCenterOfGravityY { get => 0; set { } }
    public double RadiusOfGyrationAroundCenterOfGravityZ { get => 0; set { } }
    public double CentrifugalMomentAroundCenterOfGravityXY { get => 0; set { } }
    public double CentrifugalMomentAroundCenterOfGravityXZ { get => 0; set { } }
    public double CentrifugalMomentAroundCenterOfGravityYZ { get => 0; set { } }
    public double SpecificProductOfInertiaRadiusXY { get => 0; set { } }
    public double SpecificProductOfInertiaRadiusXZ { get => 0; set { } }
    public double SpecificProductOfInertiaRadiusYZ { get => 0; set { } }
    public double SpecificProductOfInertiaRadiusAroundCenterOfGravityXY { get => 0; set { } }
    public double SpecificProductOfInertiaRadiusAroundCenterOfGravityXZ { get => 0; set { } }
    public double SpecificProductOfInertiaRadiusAroundCenterOfGravityYZ { get => 0; set { } }

    /// <summary>
    /// Leaves mass at zero and the centre of gravity at its default value.
    /// </summary>
    public MassMatrix()
    {
    }

    public MassMatrix(double mass, Point3D centerOfGravity, double radiusOfGyrationX = 0.0, double radiusOfGyrationY = 0.0, double radiusOfGyrationZ = 0.0, double centrifugalMomentXY = 0.0, double centrifugalMomentXZ = 0.0, double centrifugalMomentYZ = 0.0)
    {
        this.centerOfGravity = centerOfGravity;
        this.Mass = mass;
    }

    public override string ToString()
    {
        return null;
    }

    public static MassMatrix FromArray(double[] diagonal)
    {
        return null;
    }

    public static MassMatrix FromMatrix(GALDALOR.Commons.Mathematics.Matrix m)
    {
        return null;
    }

    public static MassMatrix FromMatrix(double[,] m)
    {
        return null;
    }

    public static MassMatrix operator +(MassMatrix a, MassMatrix b)
    {
        return null;
    }

    public static MassMatrix operator -(MassMatrix a, MassMatrix b)
    {
        return null;
    }

    public void Add(MassMatrix other)
    {
    }

    public void AddPointMass(Point3D position, MassMatrix pointMassMatrix)
    {
    }

    public MassMatrix Clone()
    {
        return null;
    }

    public GALDALOR.Commons.Mathematics.Matrix ToMatrix()
    {
        return null;
    }

    /// <summary>Moves the centre of gravity into the transformation's target coordinates.</summary>
    public MassMatrix Transform(Matrix3D transform)
    {
        // Changes this object in place and returns the same instance, so calls can be chained and
        // any other holder of the reference also sees the moved centre.
        centerOfGravity = transform.Transform(centerOfGravity);
        return this;
    }

    /// <summary>Adds a point mass: the total mass grows and the centre of gravity moves toward it.</summary>
    public void Add(Point3D position, double pointMass)
    {
        // A zero combined mass would make f divide by zero, so the method returns and leaves mass
        // and centre unchanged; a negative pointMass that exactly cancels the current mass lands
        // here.
        if (mass + pointMass == 0)
            return;
        // f is the added mass's share of the new total, which makes the result a mass-weighted
        // mean: mass 3 at (0,0,0) plus 1 at (4,0,0) gives f = 0.25, centre x = 0 + (4 - 0) * 0.25
        // = 1, and mass 4.
        var f = pointMass / (mass + pointMass);
        centerOfGravity = new Point3D(centerOfGravity.X + (position.X - centerOfGravity.X) * f,
            centerOfGravity.Y + (position.Y - centerOfGravity.Y) * f, centerOfGravity.Z + (position.Z - centerOfGravity.Z) * f);
        // Mass is updated last because f and the centre above must both be computed from the old
        // mass.
        mass += pointMass;
    }

    /// <summary>
    /// Returns the stored centre; nothing is recomputed here.
    /// </summary>
    public Point3D CalculateCenterOfGravity() => centerOfGravity;

    /// <summary>
    /// Translates the moments of inertia to a new position described by the direction and length of the translation vector. By default positive translation is assumed.
    /// </summary>
    /// <param name="translation">The translation.</param>
    /// <param name="inverse">if set to <c>true</c> [inverse].</param>
    public void TranslateMomentsOfInertia(Vector3D translation, bool inverse = false)
    {
        // With inverse set, each component is negated before use.
        double tx = (inverse ? -translation.X : translation.X);
        double ty = (inverse ? -translation.Y : translation.Y);
        double tz = (inverse ? -translation.Z : translation.Z);

        // Each amount subtracted is Mass times two offsets: for mass 2 and translation (1, 2, 0),
        // Ixy is reduced by 4 and Ixz and Iyz by 0.
        Ixy -= Mass * ty * tx;
        Ixz -= Mass * tz * tx;
        Iyz -= Mass * ty * tz;

        // Each diagonal term uses the squares of the two offsets perpendicular to its axis, the
        // parallel-axis form; with mass 2 and (1, 2, 0), Ix, Iy and Iz are reduced by 8, 2 and 10.
        Ix -= Mass * (tz * tz + ty * ty);
        Iy -= Mass * (tz * tz + tx * tx);
        Iz -= Mass * (ty * ty + tx * tx);
    }

    public string FormatMatrixDetails(int columnWidth = 0, string format = null)
    {
        return null;
    }
}
