using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes.Helpers;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
  public class FlipperTransformator
  {

    /// <summary>
    /// Performs a flipping transformation of the S-matrix.
    /// SF_T is the local element flipping system
    /// </summary>
    public double[] GetFlipperTransformation(double[] S_T, double[] SF_T, bool NoTrans = true)
    {
      // Column 0 of a row-major 3x3 S_T is taken as the local x1 axis. It is not used below, so
      // only vector_direction drives gamma.
      var c_x1 = new double[] { S_T[0], S_T[3], S_T[6] };

      // transform SF_T into the S_T system
      double[] vector_direction;
      // NoTrans picks column 0 of SF_T (indices 0, 3, 6); otherwise row 0 (indices 0, 1, 2) is
      // used, which is the column of the transposed matrix.
      if (NoTrans)
      {
        vector_direction = MatVecOps.MatrixVectorMultiply(3, S_T, new double[] { SF_T[0], SF_T[3], SF_T[6] }, 0);
      }
      else
      {
        vector_direction = MatVecOps.MatrixVectorMultiply(3, S_T, new double[] { SF_T[0], SF_T[1], SF_T[2] }, 0);
      }

      // Compute the flip angle gamma
      SifMaterialHelpers appSifMaterialHelpers = new SifMaterialHelpers();

      double gamma_x1 = appSifMaterialHelpers.ComputeGamma(vector_direction);

      double cos_gam = System.Math.Cos(gamma_x1);
      double sin_gam = System.Math.Sin(gamma_x1);

      // Row-major rotation by gamma about the local z axis, with z negated so the third axis is
      // flipped. For gamma = 0 this is diag(1, 1, -1).
      double[] Sii_T = new double[9] { cos_gam, -sin_gam, 0.0, sin_gam, cos_gam, 0.0, 0.0, 0.0, -1.0 };

      return Sii_T;
    }
  }
}
