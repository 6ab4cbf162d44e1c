/*
 * Builds a 3x3 direction cosine matrix from an element's first three points and expresses node
 * coordinates relative to the first node. Constructors set T and Tt first, then GlobalCoordinates,
 * and only then the local and origin-corrected lists, because both derive from T and the first
 * node. On the point-list paths, local x runs from point 0 to point 1, z is normal to the three
 * points' plane, and y completes the set. The separate x, y, z array path uses another layout.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement.Base;

/// <summary>
/// Creating Transformation matrices from the Elements node vectors (Gcoord and Bnacclo). It also converts from global coordinates to local coordinates
/// </summary>
public class Transformation
{
    /// <summary>
    /// On the DIRC30 path the rows of T are the local x, y and z unit vectors in global components.
    /// </summary>
    public double[] T { get; private set; }
    public double[] Tt { get; private set; }

    /// <summary>
    /// Because idx is column-major, row i sits at offsets i, i+3 and i+6, while a column is three
    /// consecutive entries.
    /// </summary>
    public double[] GetRowOfT(int rowIndex) => [T[idx(rowIndex, 0)], T[idx(rowIndex, 1)], T[idx(rowIndex, 2)]];
    public double[] GetColumnOfT(int columnIndex) => [T[idx(0, columnIndex)], T[idx(1, columnIndex)], T[idx(2, columnIndex)]];
    /// <summary>
    /// The global coordinates including any possible translation to avoid large numbers
    /// </summary>
    public List<Gcoord> GlobalCoordinates { get; private set; }
    /// <summary>
    /// The global node coordinates with the elements origin set to (0,0,0)
    /// </summary>
    public List<Gcoord> GlobalCoordinatesOriginCorrected { get; private set; }


    /// <summary>
    /// Local coordinates are in the internal transformation coordinates and do not conform to the element local coordinate systems
    /// </summary>
    public List<Gcoord> LocalCoordinates { get; private set; }

    /// <summary>
    /// The x, y and z coordinate arrays used for the DIRC30 transformation
    /// </summary>
    public List<double[]> Dirc30Coordinates { get; private set; }

    /// <summary>
    /// The origo for the global coordinates are shifted to avoid very big numbers.
    /// This is the value originshift is (x, y, or z)
    /// </summary>
    private double[] OriginShift { get; set; }

    /// <summary>
    /// coordinates[0], [1] and [2] are the x, y and z arrays, each needing at least three entries.
    /// The points are rebuilt as Gcoords with leading values 1, 2 and 3 so both coordinate lists
    /// can be derived.
    /// </summary>
    public Transformation(List<double[]> coordinates)
    {
        Dirc30Coordinates = coordinates;
        ComputeTheTransformationDirc30(
            Dirc30Coordinates[0],
            Dirc30Coordinates[1],
            Dirc30Coordinates[2]
        );
        var node1 = new Gcoord();
        node1.InitializeSif([1, Dirc30Coordinates[0][0],
            Dirc30Coordinates[1][0], Dirc30Coordinates[2][0]]);
        var node2 = new Gcoord();
        node2.InitializeSif([2, Dirc30Coordinates[0][1],
            Dirc30Coordinates[1][1], Dirc30Coordinates[2][1]]);
        var node3 = new Gcoord();
        node3.InitializeSif([3, Dirc30Coordinates[0][2],
            Dirc30Coordinates[1][2], Dirc30Coordinates[2][2]]);
        GlobalCoordinates = [node1, node2, node3];
        ComputeLocalCoordinates();
        ComputeGlobalCoordinatesOriginCorrected();
    }

    /// <summary>
    /// Only the first three nodes define T, but every node in the list is shifted and transformed.
    /// </summary>
    public Transformation(List<Gcoord> coordinates)
    {
        Dirc30Coordinates = GetCoordinatesForDirc30(coordinates);
        ComputeTheTransformationDirc30(
            Dirc30Coordinates[0],
            Dirc30Coordinates[1],
            Dirc30Coordinates[2]
        );
        GlobalCoordinates = new List<Gcoord>(coordinates);
        ComputeLocalCoordinates();
        ComputeGlobalCoordinatesOriginCorrected();
    }

    public Transformation(int numberOfNodes, int numberOfDegreesOfFreedom, List<Gcoord> coordinates)
    {

    }

    /// <summary>
    /// Only T and Tt are set here; the coordinate lists stay null.
    /// </summary>
    public Transformation(double[] x, double[] y, double[] z)
    {
        BuildBntrcos(x, y, z);
    }

    /// <summary>
    /// Builds the transformation from the first three points given by
    /// the x, y and z coordinate arrays.
    /// </summary>
    private void BuildBntrcos(double[] x, double[] y, double[] z)
    {
        // No minimum length is checked, so coincident points give NaN entries through 0/0, and
        // collinear points do the same through dL1 below.
        var R = Math.Sqrt(Math.Pow(x[1] - x[0], 2) + Math.Pow(y[1] - y[0], 2) + Math.Pow(z[1] - z[0], 2));
        var r11 = (x[1] - x[0]) / R;
        var r21 = (y[1] - y[0]) / R;
        var r31 = (z[1] - z[0]) / R;

        var v11 = x[1] - x[0];
        var v12 = y[1] - y[0];
        var v13 = z[1] - z[0];

        var v21 = x[2] - x[0];
        var v22 = y[2] - y[0];
        var v23 = z[2] - z[0];

        var c3 = new double[] { v11, v12, v13 };
        var c2 = new double[] { v21, v22, v23 };
        // c1 is (P2-P0) × (P1-P0), normal to the plane of the three points.
        var c1 = new double[] { c3[2] * c2[1] - c3[1] * c2[2],
                                   c3[0] * c2[2] - c3[2] * c2[0],
                                   c3[1] * c2[0] - c3[0] * c2[1] };

        var dL1 = Math.Sqrt(c1[0] * c1[0] + c1[1] * c1[1] + c1[2] * c1[2]);

        var w1 = c1[0]/dL1;
        var w2 = c1[1]/dL1;
        var w3 = c1[2]/dL1;

        double[] v = [w1, w2, w3];
        // w = c3 × v lies in the plane, perpendicular to the first axis, so once scaled the three
        // vectors are orthonormal.
        double[] w = [c3[1] * v[2] - c3[2] * v[1], c3[2] * v[0] - c3[0] * v[2], c3[0] * v[1] - c3[1] * v[0]];
        var wLength = Math.Sqrt(w[0] * w[0] + w[1] * w[1] + w[2] * w[2]);
        var vhat1 = w[0] / wLength;
        var vhat2 = w[1] / wLength;
        var vhat3 = w[2] / wLength;

        // Under idx the axes become the columns of T and the rows of Tt, the reverse of the DIRC30
        // layout.
        T = [r11, r21, r31, w1, w2, w3, vhat1, vhat2, vhat3];

        Tt = [r11, w1, vhat1, r21, w2, vhat2, r31, w3, vhat3];
    }

    /// <summary>
    /// Same construction as the array overload below, reading the points from Gcoord fields.
    /// </summary>
    private void ComputeTheTransformationDirc30(Gcoord P0, Gcoord P1, Gcoord P2)
    {
        T = new double[9];
        var v11 = P1.Xcoord - P0.Xcoord;
        var v12 = P1.Ycoord - P0.Ycoord;
        var v13 = P1.Zcoord - P0.Zcoord;
        var length = Math.Sqrt(Math.Pow(v11, 2) + Math.Pow(v12, 2) + Math.Pow(v13, 2));

        if (length < Math.Pow(10, -5))
        {
            throw new InvalidOperationException("Transformation - coordinates are degenerated");
        }

        T[idx(0, 0)] = v11 / length;
        T[idx(0, 1)] = v12 / length;
        T[idx(0, 2)] = v13 / length;

        v11 = T[idx(0, 1)] * (P2.Zcoord - P0.Zcoord) - T[idx(0, 2)] * (P2.Ycoord - P0.Ycoord);
        v12 = T[idx(0, 2)] * (P2.Xcoord - P0.Xcoord) - T[idx(0, 0)] * (P2.Zcoord - P0.Zcoord);
        v13 = T[idx(0, 0)] * (P2.Ycoord - P0.Ycoord) - T[idx(0, 1)] * (P2.Xcoord - P0.Xcoord);

        length = Math.Sqrt(Math.Pow(v11, 2) + Math.Pow(v12, 2) + Math.Pow(v13, 2));

        if (length < Math.Pow(10, -5))
        {
            throw new InvalidOperationException("Transformation - coordinates are degenerated");
        }

        T[idx(2, 0)] = v11 / length;
        T[idx(2, 1)] = v12 / length;
        T[idx(2, 2)] = v13 / length;

        v11 = T[idx(2, 1)] * T[idx(0, 2)] - T[idx(2, 2)] * T[idx(0, 1)];
        v12 = T[idx(2, 2)] * T[idx(0, 0)] - T[idx(2, 0)] * T[idx(0, 2)];
        v13 = T[idx(2, 0)] * T[idx(0, 1)] - T[idx(2, 1)] * T[idx(0, 0)];

        length = Math.Sqrt(Math.Pow(v11, 2) + Math.Pow(v12, 2) + Math.Pow(v13, 2));

        if (length < Math.Pow(10, -5))
        {
            throw new InvalidOperationException("Transformation - coordinates are degenerated");
        }

        T[idx(1, 0)] = v11 / length;
        T[idx(1, 1)] = v12 / length;
        T[idx(1, 2)] = v13 / length;

        Tt = new double[9];
        Tt[0] = T[idx(0, 0)];
        Tt[1] = T[idx(0, 1)];
        Tt[2] = T[idx(0, 2)];
        Tt[3] = T[idx(1, 0)];
        Tt[4] = T[idx(1, 1)];
        Tt[5] = T[idx(1, 2)];
        Tt[6] = T[idx(2, 0)];
        Tt[7] = T[idx(2, 1)];
        Tt[8] = T[idx(2, 2)];
    }

    /// <summary>
    /// Row 0 is the unit vector P0→P1, row 2 is row 0 × (P2-P0) normalised, and row 1 is row 2 ×
    /// row 0. Example: P0=(10,0,0), P1=(13,4,0), P2=(10,0,2) give x=(0.6,0.8,0), z=(0.8,-0.6,0),
    /// y=(0,0,1).
    /// </summary>
    private void ComputeTheTransformationDirc30(double[] x, double[] y, double[] z)
    {
        T = new double[9];

        var v11 = x[1] - x[0];
        var v12 = y[1] - y[0];
        var v13 = z[1] - z[0];
        var length = Math.Sqrt(Math.Pow(v11, 2) + Math.Pow(v12, 2) + Math.Pow(v13, 2));

        // The 1e-5 limit is absolute, in model units, not relative to element size.
        if (length < Math.Pow(10,-5))
        {
            throw new InvalidOperationException("Transformation - coordinates are degenerated");
        }

        T[idx(0, 0)] = v11 / length;
        T[idx(0, 1)] = v12 / length;
        T[idx(0, 2)] = v13 / length;

        v11 = T[idx(0, 1)] * (z[2] - z[0]) - T[idx(0, 2)] * (y[2] - y[0]);
        v12 = T[idx(0, 2)] * (x[2] - x[0]) - T[idx(0, 0)] * (z[2] - z[0]);
        v13 = T[idx(0, 0)] * (y[2] - y[0]) - T[idx(0, 1)] * (x[2] - x[0]);

        length = Math.Sqrt(Math.Pow(v11, 2) + Math.Pow(v12, 2) + Math.Pow(v13, 2));

        // Row 0 is a unit vector, so this length is P2's distance from the line through P0 and P1;
        // nearly collinear points throw.
        if (length < Math.Pow(10,-5))
        {
            throw new InvalidOperationException("Transformation - coordinates are degenerated");
        }

        T[idx(2, 0)] = v11 / length;
        T[idx(2, 1)] = v12 / length;
        T[idx(2, 2)] = v13 / length;

        v11 = T[idx(2, 1)] * T[idx(0, 2)] - T[idx(2, 2)] * T[idx(0, 1)];
        v12 = T[idx(2, 2)] * T[idx(0, 0)] - T[idx(2, 0)] * T[idx(0, 2)];
        v13 = T[idx(2, 0)] * T[idx(0, 1)] - T[idx(2, 1)] * T[idx(0, 0)];

        length = Math.Sqrt(Math.Pow(v11, 2) + Math.Pow(v12, 2) + Math.Pow(v13, 2));

        if (length < Math.Pow(10,-5))
        {
            throw new InvalidOperationException("Transformation - coordinates are degenerated");
        }

        T[idx(1, 0)] = v11 / length;
        T[idx(1, 1)] = v12 / length;
        T[idx(1, 2)] = v13 / length;

        // Row 0 of T fills Tt[0..2], which under idx is column 0 of Tt, so Tt is the transpose of
        // T.
        Tt = new double[9];
        Tt[0] = T[idx(0, 0)];
        Tt[1] = T[idx(0, 1)];
        Tt[2] = T[idx(0, 2)];
        Tt[3] = T[idx(1, 0)];
        Tt[4] = T[idx(1, 1)];
        Tt[5] = T[idx(1, 2)];
        Tt[6] = T[idx(2, 0)];
        Tt[7] = T[idx(2, 1)];
        Tt[8] = T[idx(2, 2)];
    }

    /// <summary>
    /// OriginShift comes from the first node, so that node always maps to local (0,0,0); every node
    /// is shifted by it before the multiplication by T.
    /// </summary>
    private void ComputeLocalCoordinates()
    {
        bool first = true;
        LocalCoordinates = new List<Gcoord>();
        foreach (var c in GlobalCoordinates)
        {
            if (first)
            {
                first = false;
                OriginShift = [c.Xcoord, c.Ycoord, c.Zcoord];
            }

            var tmpIn = new double[]
            {
                c.Xcoord - OriginShift[0],
                c.Ycoord - OriginShift[1],
                c.Zcoord - OriginShift[2]
            };

            var tmpOut = MatVecOps.MatrixVectorMultiply(3, T, tmpIn);

            var gcoord = new Gcoord();
            gcoord.Initialize([5, c.Nodeno, tmpOut[0], tmpOut[1], tmpOut[2]]);

            LocalCoordinates.Add(gcoord);
        }
    }

    /// <summary>
    /// OriginShift is recomputed from the same first node, so it matches the local shift. These
    /// coordinates are shifted but not rotated.
    /// </summary>
    private void ComputeGlobalCoordinatesOriginCorrected()
    {
        bool first = true;
        GlobalCoordinatesOriginCorrected = new List<Gcoord>();
        foreach (var c in GlobalCoordinates)
        {
            if (first)
            {
                first = false;

                OriginShift = [c.Xcoord, c.Ycoord, c.Zcoord];
            }

            var coordi = new Gcoord(c.Nodeno, [c.Xcoord - OriginShift[0], c.Ycoord - OriginShift[1], c.Zcoord - OriginShift[2]]);

            GlobalCoordinatesOriginCorrected.Add(coordi);
        }
    }

    /// <summary>
    /// Throws below three nodes and ignores any past the third. The result is grouped by component,
    /// as the array overload indexes it.
    /// </summary>
    private List<double[]> GetCoordinatesForDirc30(List<Gcoord> coordinates)
    {
        if (coordinates.Count < 3)
        {
            throw new InvalidOperationException(
                "Transformation::GetCoordinatesForDirc30: At least three coordinates are needed to compute the transformation matrix");
        }

        var xcoords = new double[3];
        var ycoords = new double[3];
        var zcoords = new double[3];

        for (int i = 0; i < 3; i++)
        {
            var gcoord = coordinates[i];
            xcoords[i] = gcoord.Xcoord;
            ycoords[i] = gcoord.Ycoord;
            zcoords[i] = gcoord.Zcoord;
        }

        return [xcoords, ycoords, zcoords];
    }

    /// <summary>
    /// Gives a 0-based, column-major offset, so idx(1, 2) is 7.
    /// </summary>
    private static int idx(int i, int j, int N = 3)
    {
        return i + j * N;
    }
}
