// Stand-in for the element routines of the native library Ellib (see EllibCppSwigPINVOKE.cs).
// fqus32 (4-node flat shell stresses) is computed here; the other element routines are not rebuilt:
// a call raises the pending exception that the 102 proxy rethrows, so no caller gets made-up numbers.
using System.Runtime.InteropServices;

namespace MELVENIX.Sesam.Sif.Ellib.Cpp;

public static partial class EllibCppSwigPINVOKE
{
  private static void NotInStandIn(string routine) =>
    SWIGPendingException.Set(new NotSupportedException($"Ellib {routine}: this element routine is not part of the EllibCppSwig stand-in."));

  public static void EllibCpp_fqus32Hub(HandleRef input, HandleRef output)
  {
    try { Fqus32(Of(input), Of(output)); }
    catch (Exception e) { SWIGPendingException.Set(e); }
  }

  private static double[] Doubles(Dictionary<string, object> record, string field, int count)
  {
    var values = new double[count];
    Marshal.Copy((IntPtr)record[field], values, 0, count);
    return values;
  }

  /// <summary>
  /// Stresses (sx, sy, sxy) of a 4-node flat shell in its local axes, at the corner nodes 1 to 4 and
  /// the centre, each first on the lower (z = -t/2) and then on the upper (z = +t/2) surface: 10 points.
  /// Membrane strains come from the in-plane displacements and curvatures from the rotations, both
  /// interpolated bilinearly; displacements are u, v, w, rx, ry, rz per node.
  /// </summary>
  private static void Fqus32(Dictionary<string, object> input, Dictionary<string, object> output)
  {
    double[] x = Doubles(input, "X", 4), y = Doubles(input, "Y", 4), t = Doubles(input, "Thickness", 4);
    double[] d = Doubles(input, "Displacements", 24);
    var material = (IntPtr)input["Material"];
    double e = Field<double>(material, "YoungsModulus"), nu = Field<double>(material, "PoissonRatio");
    double c = e / (1.0 - nu * nu);
    double[] xiCorner = [-1, 1, 1, -1], etaCorner = [-1, -1, 1, 1];
    (double xi, double eta)[] points = [(-1, -1), (1, -1), (1, 1), (-1, 1), (0, 0)];
    var stresses = new double[30];
    for (int p = 0; p < points.Length; p++)
    {
      var (xi, eta) = points[p];
      double[] dxi = new double[4], deta = new double[4], n = new double[4];
      for (int i = 0; i < 4; i++)
      {
        n[i] = 0.25 * (1 + xiCorner[i] * xi) * (1 + etaCorner[i] * eta);
        dxi[i] = 0.25 * xiCorner[i] * (1 + etaCorner[i] * eta);
        deta[i] = 0.25 * etaCorner[i] * (1 + xiCorner[i] * xi);
      }
      double j11 = 0, j12 = 0, j21 = 0, j22 = 0, thickness = 0;
      for (int i = 0; i < 4; i++)
      {
        j11 += dxi[i] * x[i]; j12 += dxi[i] * y[i];
        j21 += deta[i] * x[i]; j22 += deta[i] * y[i];
        thickness += n[i] * t[i];
      }
      double det = j11 * j22 - j12 * j21;
      // Derivatives with respect to x and y: inverse Jacobian times the natural derivatives.
      double Dx(int k) { double s = 0; for (int i = 0; i < 4; i++) s += (j22 * dxi[i] - j12 * deta[i]) / det * d[6 * i + k]; return s; }
      double Dy(int k) { double s = 0; for (int i = 0; i < 4; i++) s += (-j21 * dxi[i] + j11 * deta[i]) / det * d[6 * i + k]; return s; }
      double[] membrane = [Dx(0), Dy(1), Dy(0) + Dx(1)];
      double[] curvature = [Dx(4), -Dy(3), Dy(4) - Dx(3)];
      for (int side = 0; side < 2; side++)
      {
        double z = (side == 0 ? -0.5 : 0.5) * thickness;
        double ex = membrane[0] + z * curvature[0], ey = membrane[1] + z * curvature[1], gxy = membrane[2] + z * curvature[2];
        int o = 3 * (2 * p + side);
        stresses[o] = c * (ex + nu * ey);
        stresses[o + 1] = c * (nu * ex + ey);
        stresses[o + 2] = c * 0.5 * (1 - nu) * gxy;
      }
    }
    Marshal.Copy(stresses, 0, (IntPtr)output["Stresses"], Math.Min(30, (int)output["LengthOfStresses"]));
    output["NumberOfResultPoints"] = 10;
    output["NumberOfStressComponentsPerResultPoint"] = 3;
  }
  public static void EllibCpp_ftrs32Hub(HandleRef input, HandleRef output) => NotInStandIn("ftrs32");
  public static void EllibCpp_scts32Hub(HandleRef input, HandleRef output) => NotInStandIn("scts32");
  public static void EllibCpp_scqs32Hub(HandleRef input, HandleRef output) => NotInStandIn("scqs32");
  public static void EllibCpp_btss32Hub(HandleRef input, HandleRef output) => NotInStandIn("btss32");
  public static void EllibCpp_beas33Hub(HandleRef input, HandleRef output) => NotInStandIn("beas33");
  public static void EllibCpp_btss33Hub(HandleRef input, HandleRef output) => NotInStandIn("btss33");
}
