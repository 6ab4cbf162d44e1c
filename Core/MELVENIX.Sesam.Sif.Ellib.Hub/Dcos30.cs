using System;

namespace MELVENIX.Sesam.Sif.Ellib.Hub
{
  /// <summary>
  /// The Dcos30 (Direction Cosine at 3 nodes) function calculates the direction cosine matrix (DCM) for transforming
  /// vectors between global and local beam coordinate systems. The function takes three 3D node coordinates as input,
  /// with the first two points defining the primary beam axis and the third point defining the orientation reference.
  ///
  /// The function performs the following sequence of operations:
  /// - Compute Local X-axis (Beam Axis)
  /// - Compute Local Y-axis
  /// - Compute Local Z-axis
  ///
  /// The resulting 3x3 direction cosine matrix can be used to transform vectors between coordinate systems:
  /// - Local = T * Global (transform from global to local coordinates)
  /// - Global = T^T * Local (transform from local to global coordinates)
  /// - Where T is the returned direction cosine matrix and T^T is its transpose
  /// </summary>
  public static class Dcos30
  {
    /// <summary>
    /// Using three nodal coordinates calculates the dircection cosine matrix or the transformation matrix.
    /// The local coordinate system is translated so that origin coincides with the 1st (local) node. The 2nd (local) node will
    /// be positioned at the local X-axix.
    ///
    /// The function performs the following sequence of operations:
    /// - Compute Local X-axis (Beam Axis)
    /// - Compute Local Y-axis
    /// - Compute Local Z-axis
    ///
    /// The resulting 3x3 direction cosine matrix can be used to transform vectors between coordinate systems:
    /// - Local = T * Global (transform from global to local coordinates)
    /// - Global = T^T * Local (transform from local to global coordinates)
    /// - Where T is the returned direction cosine matrix and T^T is its transpose
    /// </summary>
    /// <param name="x">Local points ordered by [x1, x2, x3].</param>
    /// <param name="y">Local points ordered by [y1, y2, y3].</param>
    /// <param name="z">Local points ordered by [z1, z2, z3].</param>
    /// <returns>Direction cosine matrix (transoformation matrix).</returns>
    public static double[] ComputeDirectionCosines(double[] x, double[] y, double[] z)
    {
      // All three arrays must hold exactly three points: node 1, node 2 and the reference node 3.
      if (x == null)
        throw new ArgumentNullException("x");
      if (y == null)
        throw new ArgumentNullException("y");
      if (z == null)
        throw new ArgumentNullException("z");


      if (x.Length != 3)
        throw new ArgumentException("X array must have exactly 3 elements", "x");
      if (y.Length != 3)
        throw new ArgumentException("Y array must have exactly 3 elements", "y");
      if (z.Length != 3)
        throw new ArgumentException("Z array must have exactly 3 elements", "z");

      // one for each of the 9 elements in the transformation matrix
      var dcm = new double[9];

      // Step 1: Compute Local X-axis (Beam Axis)
      // The beam axis 'X' is given from coordinate 1 towards coordinate 2.
      var xaxis_x = 
        x[1] - x[0];
      // Writing the axis into column 0 at indices 0, 3 and 6 makes the layout row-major with axes
      // as columns; the axes are then the columns of dcm.
      var xaxis_y =
        y[1] - y[0];
      var xaxis_z =
        z[1] - z[0];

      var xaxis_length =
        Math.Sqrt(xaxis_x * xaxis_x + xaxis_y * xaxis_y + xaxis_z * xaxis_z);

      // Coincident or nearly coincident end nodes give no direction, and normalizing would divide
      // by about zero.
      if (xaxis_length < 1e-15)
        throw new InvalidOperationException("Points 1 and 2 are coincident - cannot define local X-axis");

      // Normalize X direction to create unit vector
      dcm[0] = xaxis_x / xaxis_length; // dcm11
      dcm[3] = xaxis_y / xaxis_length; // dcm21
      dcm[6] = xaxis_z / xaxis_length; // dcm31

      // Step 2: Compute Local Y-axis
      // Create vector from Node 1 to Node 3
      var yaxis_temp_x =
        x[2] - x[0];
      var yaxis_temp_y =
        y[2] - y[0];
      var yaxis_temp_z =
        z[2] - z[0];


      // Cross product: YPAX = TEMP × XAX
      // This gives a vector perpendicular to both the X-axis and the reference point vector
      var yaxisp_x =
        dcm[6] * yaxis_temp_y - dcm[3] * yaxis_temp_z; // YPAXL = XAX(3)*TEMP(2) - XAX(2)*TEMP(3)
      // The cross product is taken with the unit X-axis, so its length is |TEMP| * sin(angle).
      // This is why a reference point that is off-axis but very close can still trip the
      // collinearity check below.
      var yaxisp_y =
        dcm[0] * yaxis_temp_z - dcm[6] * yaxis_temp_x; // YPAXT = XAX(1)*TEMP(3) - XAX(3)*TEMP(1)
      var yaxisp_z =
        dcm[3] * yaxis_temp_x - dcm[0] * yaxis_temp_y; // YPAXP = XAX(2)*TEMP(1) - XAX(1)*TEMP(2)


      // Normalize the Y direction
      var yaxisp_length =
        Math.Sqrt(yaxisp_x * yaxisp_x + yaxisp_y * yaxisp_y + yaxisp_z * yaxisp_z);

      // The reference node must not lie on the beam axis, or the Y-axis is undefined.
      if (yaxisp_length < 1e-15)
        throw new InvalidOperationException("The three points are collinear - cannot define local Y-axis");

      dcm[1] = yaxisp_x / yaxisp_length; // dcm12
      dcm[4] = yaxisp_y / yaxisp_length; // dcm22
      dcm[7] = yaxisp_z / yaxisp_length; // dcm32


      // Step 3: Compute Local Z-axis
      // The local Z-axis is perpendicular to both X and Y axes
      // The Z-axis forms a right-handed coordinate system with X and Y
      var zaxisl_x =
        dcm[3] * dcm[7] - dcm[6] * dcm[4]; 
      // Z = X x Y, built from columns 0 and 1, gives a right-handed frame. Y is normal to X by
      // construction, so the length should be 1 except for round-off.
      var zaxisl_y =
        dcm[6] * dcm[1] - dcm[0] * dcm[7]; 
      var zaxisl_z =
        dcm[0] * dcm[4] - dcm[3] * dcm[1]; 


      // Normalize Z direction to create unit vector
      // The length should theoretically be 1.0 since X and Y are both unit vectors and perpendicular
      var zaxisl_length =
        Math.Sqrt(zaxisl_x * zaxisl_x + zaxisl_y * zaxisl_y + zaxisl_z * zaxisl_z);

      // This is reached only if round-off spoils the perpendicular X and Y; renormalizing keeps
      // the columns unit length.
      if (zaxisl_length < 1e-15) // very small number
        throw new InvalidOperationException("Cannot compute local Z-axis - degenerate coordinate system");

      dcm[2] = zaxisl_x / zaxisl_length; // dcm13
      dcm[5] = zaxisl_y / zaxisl_length; // dcm23
      dcm[8] = zaxisl_z / zaxisl_length; // dcm33

      return dcm;
    }

    /// <summary>
    /// Checks if a transformation matrix is orthogonal (identity-like).
    /// For a valid direction cosine matrix, all row and column vectors should be orthogonal unit vectors.
    /// </summary>
    /// <param name="transformationMatrix">3x3 transformation matrix to check (stored in column-major order).</param>
    /// <param name="tolerance">Tolerance for numerical precision (default: 1e-12).</param>
    /// <returns>True if the matrix is orthogonal within tolerance, false otherwise.</returns>
    public static bool IsOrthogonal(double[] transformationMatrix, double tolerance = 1e-12)
    {
      // A null array or one of the wrong size counts as not orthogonal rather than throwing.
      if (transformationMatrix == null || transformationMatrix.Length != 9)
        return false;

      // Check that each column vector is a unit vector
      for (var col = 0; col < 3; col++)
      {
        var lengthSquared = 0.0;
        // Rows and columns are both checked, so the result does not depend on the storage order.
        var transposeLengthSquared = 0.0;


        for (var row = 0; row < 3; row++)
        {
          // Column major order: element at (row, col) is at index [row + col * 3]
          var element = transformationMatrix[row + col * 3];
          var transposeElement = transformationMatrix[col + row * 3];
          lengthSquared += element * element;
          transposeLengthSquared += transposeElement * transposeElement;
        }

        // Each row vector should have length 1
        if (Math.Abs(lengthSquared - 1.0) > tolerance)
          return false;
        // Lengths are compared as squares, so the tolerance applies to |v|^2 - 1 and not to |v| -
        // 1.
        if (Math.Abs(transposeLengthSquared - 1.0) > tolerance)
          return false;
      }

      // Check that different column vectors are orthogonal (dot product = 0)
      for (var i = 0; i < 3; i++)
      {
        for (var j = i + 1; j < 3; j++)
        {
          var dotProduct = 0.0;
          var transposedDotProduct = 0.0;
          for (var k = 0; k < 3; k++)
          {
            var elementI = transformationMatrix[i + k * 3];
            var elementJ = transformationMatrix[j + k * 3];
            var transposedElementI = transformationMatrix[k + i * 3];
            var transposedElementJ = transformationMatrix[k + j * 3];
            
            dotProduct += elementI * elementJ;
            transposedDotProduct += transposedElementI * transposedElementJ;
          }

          // Each pair of distinct columns and rows must have a near-zero dot product. Together
          // with unit lengths, this means the transpose is the inverse.
          if (Math.Abs(dotProduct) > tolerance)
            return false;
          if (Math.Abs(transposedDotProduct) > tolerance)
            return false;
        }
      }

      return true; // matrix is orthogonal, the inverse is also the transpose
    }
  }
}
