// Stand-in for the element routines of the native library Ellib (see EllibCppSwigPINVOKE.cs).
// fqus32 and ftrs32 (4- and 3-node flat shell stresses) are computed here; the other element routines are not rebuilt:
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
    ShellStresses(input, output, 4, [(-1, -1), (1, -1), (1, 1), (-1, 1), (0, 0)]);
  }

  /// <summary>
  /// Stresses of a 3-node flat shell, as Fqus32, at the corner nodes 1 to 3 and the centroid: 8 points.
  /// Constant strain and curvature over the element (linear displacements and rotations).
  /// </summary>
  private static void Ftrs32(Dictionary<string, object> input, Dictionary<string, object> output)
  {
    ShellStresses(input, output, 3, [(1, 0), (0, 1), (0, 0), (1.0 / 3, 1.0 / 3)]);
  }

  /// <summary>
  /// Shape functions of the 3-node (area coordinates xi, eta; node 3 where both are 0) and the 4-node
  /// (corners at xi, eta = +-1) element, with their derivatives.
  /// </summary>
  private static void Shape(int nodes, double xi, double eta, double[] n, double[] dxi, double[] deta)
  {
    if (nodes == 3)
    {
      n[0] = xi; n[1] = eta; n[2] = 1 - xi - eta;
      dxi[0] = 1; dxi[1] = 0; dxi[2] = -1;
      deta[0] = 0; deta[1] = 1; deta[2] = -1;
      return;
    }
    double[] xiCorner = [-1, 1, 1, -1], etaCorner = [-1, -1, 1, 1];
    for (int i = 0; i < 4; i++)
    {
      n[i] = 0.25 * (1 + xiCorner[i] * xi) * (1 + etaCorner[i] * eta);
      dxi[i] = 0.25 * xiCorner[i] * (1 + etaCorner[i] * eta);
      deta[i] = 0.25 * etaCorner[i] * (1 + xiCorner[i] * xi);
    }
  }

  private static void ShellStresses(Dictionary<string, object> input, Dictionary<string, object> output, int nodes, (double xi, double eta)[] points)
  {
    double[] x = Doubles(input, "X", nodes), y = Doubles(input, "Y", nodes), t = Doubles(input, "Thickness", nodes);
    double[] d = Doubles(input, "Displacements", 6 * nodes);
    var material = (IntPtr)input["Material"];
    double e = Field<double>(material, "YoungsModulus"), nu = Field<double>(material, "PoissonRatio");
    double c = e / (1.0 - nu * nu);
    var stresses = new double[6 * points.Length];
    for (int p = 0; p < points.Length; p++)
    {
      var (xi, eta) = points[p];
      double[] dxi = new double[nodes], deta = new double[nodes], n = new double[nodes];
      Shape(nodes, xi, eta, n, dxi, deta);
      double j11 = 0, j12 = 0, j21 = 0, j22 = 0, thickness = 0;
      for (int i = 0; i < nodes; i++)
      {
        j11 += dxi[i] * x[i]; j12 += dxi[i] * y[i];
        j21 += deta[i] * x[i]; j22 += deta[i] * y[i];
        thickness += n[i] * t[i];
      }
      double det = j11 * j22 - j12 * j21;
      // Derivatives with respect to x and y: inverse Jacobian times the natural derivatives.
      double Dx(int k) { double s = 0; for (int i = 0; i < nodes; i++) s += (j22 * dxi[i] - j12 * deta[i]) / det * d[6 * i + k]; return s; }
      double Dy(int k) { double s = 0; for (int i = 0; i < nodes; i++) s += (-j21 * dxi[i] + j11 * deta[i]) / det * d[6 * i + k]; return s; }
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
    Marshal.Copy(stresses, 0, (IntPtr)output["Stresses"], Math.Min(stresses.Length, (int)output["LengthOfStresses"]));
    output["NumberOfResultPoints"] = 2 * points.Length;
    output["NumberOfStressComponentsPerResultPoint"] = 3;
  }
  public static void EllibCpp_ftrs32Hub(HandleRef input, HandleRef output)
  {
    try { Ftrs32(Of(input), Of(output)); }
    catch (Exception e) { SWIGPendingException.Set(e); }
  }
  public static void EllibCpp_scts32Hub(HandleRef input, HandleRef output) => NotInStandIn("scts32");
  public static void EllibCpp_scqs32Hub(HandleRef input, HandleRef output) => NotInStandIn("scqs32");
  public static void EllibCpp_btss32Hub(HandleRef input, HandleRef output) => NotInStandIn("btss32");
  public static void EllibCpp_beas33Hub(HandleRef input, HandleRef output) => NotInStandIn("beas33");
  public static void EllibCpp_btss33Hub(HandleRef input, HandleRef output) => NotInStandIn("btss33");
}
