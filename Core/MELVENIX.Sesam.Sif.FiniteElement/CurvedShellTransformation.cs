/*
 * Builds the local axis systems of a curved shell element from its node coordinates and node
 * thicknesses, using the shape functions of T. Nodal matrices come first: at each node the two
 * surface tangents give a normal, and the in-plane axes follow either the first tangent (icodir 0)
 * or a global axis projected onto the surface (icodir 1 to 3). The nodal normals, scaled by half
 * the node thickness, feed the 3x3 Jacobian at any (xi, eta, zeta) point. The stress point
 * matrices, the point transformation matrix and the Jacobian inverse are all derived from that
 * Jacobian. GetElementStressPoints turns on the shared Linearize flag for Eltype26, so Jacobians
 * computed after it use the linear shape function values.
 */
using MELVENIX.Sesam.Sif.FiniteElement.Helper;
using MELVENIX.Sesam.SifApi.DataTypes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
  /// <summary>
  /// T supplies the unit-point coordinates, their count and, through Get, the per-node values (f,
  /// f_lin) and derivatives (dx, dy) at a unit coordinate; the new() constraint lets each
  /// constructor create its own instance.
  /// </summary>
  public class CurvedShellTransformation<T> where T : ShapeFunctions, new()
  {
    /// <summary>
    /// Leaves icodir at 0, so each nodal x axis follows the first surface tangent. The lists are
    /// stored as given, so later changes to them are seen by every computation.
    /// </summary>
    public CurvedShellTransformation(List<Gcoord> gcoord, List<Gelth> nodeThickness, StreamWriter sw)
    {
      _icodir = 0;
      _debugLevel = 0;

      Sw = sw;
      Linearize = false;
      _shapeFunction = new T();
      _gcoord = gcoord; _nodeThickness = nodeThickness;
      // Only the coordinate count is checked here; the thickness list and the shape function data
      // must also have one entry per nodal matrix, or the Jacobian loop fails on indexing.
      if (_gcoord.Count < _shapeFunction.NumberOfUnitPoints)
      {
        throw new InvalidOperationException(@"CurvedShellTransformation::Constructor: At least --shapeFunction.NumberOfUnitPoints-- coordinates are needed to compute the transformation matrix");
      }
      // Reference length for the degeneracy checks: the distance from node 0 to the last
      // unit-point node, e.g. (0,0,0) to (3,4,0) gives 5, so a normal shorter than 5e-6 is
      // rejected.
      _rref = Math.Sqrt(Math.Pow((_gcoord[_shapeFunction.NumberOfUnitPoints - 1].Xcoord - _gcoord[0].Xcoord), 2) +
                           Math.Pow((_gcoord[_shapeFunction.NumberOfUnitPoints - 1].Ycoord - _gcoord[0].Ycoord), 2) +
                           Math.Pow((_gcoord[_shapeFunction.NumberOfUnitPoints - 1].Zcoord - _gcoord[0].Zcoord), 2));
    }

    /// <summary>
    /// icodir 0 takes the nodal x axis from the first surface tangent; 1, 2 or 3 project global X,
    /// Y or Z onto the surface instead. Any other value throws before any other field is set.
    /// </summary>
    public CurvedShellTransformation(int icodir, List<Gcoord> gcoord, List<Gelth> nodeThickness, StreamWriter sw)
    {
      _icodir = icodir;
      _debugLevel = 0;

      Sw = sw;
      if (_icodir < 0 || _icodir > 3)
      {
        throw new InvalidOperationException(@"CurvedShellTransformation::Constructor: icodir must be given as 0, 1, 2, or 3");
      }
      Linearize = false;
      _shapeFunction = new T();
      _gcoord = gcoord; _nodeThickness = nodeThickness;
      if (_gcoord.Count < _shapeFunction.NumberOfUnitPoints)
      {
        throw new InvalidOperationException(@"CurvedShellTransformation::Constructor: At least --shapeFunction.NumberOfUnitPoints-- coordinates are needed to compute the transformation matrix");
      }
      _rref = Math.Sqrt(Math.Pow((_gcoord[_shapeFunction.NumberOfUnitPoints - 1].Xcoord - _gcoord[0].Xcoord), 2) +
                           Math.Pow((_gcoord[_shapeFunction.NumberOfUnitPoints - 1].Ycoord - _gcoord[0].Ycoord), 2) +
                           Math.Pow((_gcoord[_shapeFunction.NumberOfUnitPoints - 1].Zcoord - _gcoord[0].Zcoord), 2));
    }

    /// <summary>
    /// Same as the writer overload but with Sw set to null.
    /// </summary>
    public CurvedShellTransformation(int icodir, List<Gcoord> gcoord, List<Gelth> nodeThickness)
    {
      _icodir = icodir; _debugLevel = 0;
      Sw = null;
      if (_icodir < 0 || _icodir > 3)
      {
        throw new InvalidOperationException(@"CurvedShellTransformation::Constructor: icodir must be given as 0, 1, 2, or 3");
      }
      Linearize = false; _shapeFunction = new T(); _gcoord = gcoord; _nodeThickness = nodeThickness;
      if (_gcoord.Count < _shapeFunction.NumberOfUnitPoints)
      {
        throw new InvalidOperationException(@"CurvedShellTransformation::Constructor: At least --shapeFunction.NumberOfUnitPoints-- coordinates are needed to compute the transformation matrix");
      }
      _rref = Math.Sqrt(Math.Pow((_gcoord[_shapeFunction.NumberOfUnitPoints - 1].Xcoord - _gcoord[0].Xcoord), 2) +
                           Math.Pow((_gcoord[_shapeFunction.NumberOfUnitPoints - 1].Ycoord - _gcoord[0].Ycoord), 2) +
                           Math.Pow((_gcoord[_shapeFunction.NumberOfUnitPoints - 1].Zcoord - _gcoord[0].Zcoord), 2));
    }

    /// <summary>
    /// Selects f_lin instead of f when the thickness column of the Jacobian is built;
    /// GetElementStressPoints sets it to true for Eltype26 and nothing here resets it.
    /// </summary>
    public bool Linearize { get; set; }

    public T ShapeFunctionData { get { return _shapeFunction; } }

    /// <summary>
    /// Returns the Jacobian, its determinant and its inverse at (xi, eta, zeta); shapeFunctionData
    /// must come from Get at the same in-plane point as the intended point.
    /// </summary>
    public void ComputeJacobiDataInAPoint(List<double[]> nodalTransformationMatrices,
                                                List<IShapeFunctionData> shapeFunctionData,
                                                double zeta, out double[] XJ, out double[] XJI, out double DETJ)
    {
      XJ = ComputeTheJacobiMatrixInTheStressPoint(nodalTransformationMatrices, shapeFunctionData, zeta);
      DETJ = XJ[Util.idx1(1, 1, 3)] * (XJ[Util.idx1(2, 2, 3)] * XJ[Util.idx1(3, 3, 3)] - XJ[Util.idx1(2, 3, 3)] * XJ[Util.idx1(3, 2, 3)]) +
              XJ[Util.idx1(1, 2, 3)] * (XJ[Util.idx1(2, 3, 3)] * XJ[Util.idx1(3, 1, 3)] - XJ[Util.idx1(2, 1, 3)] * XJ[Util.idx1(3, 3, 3)]) +
              XJ[Util.idx1(1, 3, 3)] * (XJ[Util.idx1(2, 1, 3)] * XJ[Util.idx1(3, 2, 3)] - XJ[Util.idx1(2, 2, 3)] * XJ[Util.idx1(3, 1, 3)]);
      // An absolute threshold of 1e-6, stricter than the one inside
      // ComputeTheJacobiMatrixInTheStressPoint, so a Jacobian can pass there and still be rejected
      // here, depending on the model's length units.
      if (Math.Abs(DETJ) < Math.Pow(10, -6))
      {
        throw new InvalidOperationException(@"CurvedShellTransformation.ComputeJacobiDataInAPoint" +
                                            " -- The Jacobi matrix is singular to working precision in the point.");
      }
      // The inverse is the adjugate divided by the determinant, entry by entry; this holds
      // whatever flat layout Util.idx1 uses, as long as it is used consistently.
      XJI = new double[9];
      double DETJI = 1 / DETJ;
      XJI[Util.idx1(1, 1, 3)] = DETJI * (XJ[Util.idx1(2, 2, 3)] * XJ[Util.idx1(3, 3, 3)] - XJ[Util.idx1(2, 3, 3)] * XJ[Util.idx1(3, 2, 3)]);
      XJI[Util.idx1(1, 2, 3)] = DETJI * (XJ[Util.idx1(3, 2, 3)] * XJ[Util.idx1(1, 3, 3)] - XJ[Util.idx1(3, 3, 3)] * XJ[Util.idx1(1, 2, 3)]);
      XJI[Util.idx1(1, 3, 3)] = DETJI * (XJ[Util.idx1(1, 2, 3)] * XJ[Util.idx1(2, 3, 3)] - XJ[Util.idx1(1, 3, 3)] * XJ[Util.idx1(2, 2, 3)]);
      XJI[Util.idx1(2, 1, 3)] = DETJI * (XJ[Util.idx1(3, 1, 3)] * XJ[Util.idx1(2, 3, 3)] - XJ[Util.idx1(3, 3, 3)] * XJ[Util.idx1(2, 1, 3)]);
      XJI[Util.idx1(2, 2, 3)] = DETJI * (XJ[Util.idx1(1, 1, 3)] * XJ[Util.idx1(3, 3, 3)] - XJ[Util.idx1(1, 3, 3)] * XJ[Util.idx1(3, 1, 3)]);
      XJI[Util.idx1(2, 3, 3)] = DETJI * (XJ[Util.idx1(2, 1, 3)] * XJ[Util.idx1(1, 3, 3)] - XJ[Util.idx1(2, 3, 3)] * XJ[Util.idx1(1, 1, 3)]);
      XJI[Util.idx1(3, 1, 3)] = DETJI * (XJ[Util.idx1(2, 1, 3)] * XJ[Util.idx1(3, 2, 3)] - XJ[Util.idx1(2, 2, 3)] * XJ[Util.idx1(3, 1, 3)]);
      XJI[Util.idx1(3, 2, 3)] = DETJI * (XJ[Util.idx1(3, 1, 3)] * XJ[Util.idx1(1, 2, 3)] - XJ[Util.idx1(3, 2, 3)] * XJ[Util.idx1(1, 1, 3)]);
      XJI[Util.idx1(3, 3, 3)] = DETJI * (XJ[Util.idx1(1, 1, 3)] * XJ[Util.idx1(2, 2, 3)] - XJ[Util.idx1(1, 2, 3)] * XJ[Util.idx1(2, 1, 3)]);
    }

    /// <summary>
    /// Gives the same three axes as ComputeStressPointTransformationMatrix but stored as rows (x,
    /// y, normal), i.e. the transpose of that method's result.
    /// </summary>
    public double[] ComputeTransformationMatrixInAPoint(List<double[]> nodalTransformationMatrices, List<IShapeFunctionData> shapeFunctionData, double zeta)
    {
      double[] XJ = ComputeTheJacobiMatrixInTheStressPoint(nodalTransformationMatrices, shapeFunctionData, zeta);
      double[] AXSTE = new double[9];
      // Cross product of the first two Jacobian columns (the xi and eta tangents), which is the
      // surface normal at this zeta.
      AXSTE[6] = XJ[3] * XJ[7] - XJ[4] * XJ[6];
      AXSTE[7] = XJ[1] * XJ[6] - XJ[0] * XJ[7];
      AXSTE[8] = XJ[0] * XJ[4] - XJ[1] * XJ[3];
      double SIJ = Math.Sqrt(AXSTE[6] * AXSTE[6] + AXSTE[7] * AXSTE[7] + AXSTE[8] * AXSTE[8]);
      SIJ = 1.0 / SIJ;
      AXSTE[6] = AXSTE[6] * SIJ; AXSTE[7] = AXSTE[7] * SIJ; AXSTE[8] = AXSTE[8] * SIJ;
      // The x axis is the xi tangent, normalized.
      SIJ = Math.Sqrt(XJ[0] * XJ[0] + XJ[3] * XJ[3] + XJ[6] * XJ[6]);
      SIJ = 1.0 / SIJ;
      AXSTE[0] = XJ[0] * SIJ;
      AXSTE[1] = XJ[3] * SIJ;
      AXSTE[2] = XJ[6] * SIJ;
      // The y axis is normal cross x, so the three rows form a right-handed system even if the two
      // tangents are not perpendicular.
      AXSTE[3] = AXSTE[7] * XJ[6] - XJ[3] * AXSTE[8];
      AXSTE[4] = XJ[0] * AXSTE[8] - AXSTE[6] * XJ[6];
      AXSTE[5] = AXSTE[6] * XJ[3] - XJ[0] * AXSTE[7];
      SIJ = Math.Sqrt(AXSTE[3] * AXSTE[3] + AXSTE[4] * AXSTE[4] + AXSTE[5] * AXSTE[5]);
      SIJ = 1.0 / SIJ;
      AXSTE[3] = AXSTE[3] * SIJ; AXSTE[4] = AXSTE[4] * SIJ; AXSTE[5] = AXSTE[5] * SIJ;
      return AXSTE;
    }

    /// <summary>
    /// Returns one matrix per unit point, in unit-point order, so entry i pairs with _gcoord[i] and
    /// _nodeThickness[i] in the Jacobian loop; each matrix holds the node axes as columns, with the
    /// node normal in column 2.
    /// </summary>
    public List<double[]> ComputeTheNodalTransformationMatrices()
    {
      List<double[]> nodalTransformationMatrices = new List<double[]>();
      double[] X = _shapeFunction.UnitPointsX;
      double[] Y = _shapeFunction.UnitPointsY;
      for (int i = 0; i < _shapeFunction.NumberOfUnitPoints; i++)
      {
        var shapeFunctionData = _shapeFunction.Get(X[i], Y[i]);
        nodalTransformationMatrices.Add(ComputeNodeTransformationMatrix(shapeFunctionData));
      }
      return nodalTransformationMatrices;
    }

    /// <summary>
    /// Nodal matrices are computed before the stress points are fetched; they do not depend on
    /// Linearize, while every stress point Jacobian after GetElementStressPoints does.
    /// </summary>
    public List<double[]> ComputeTheStressPointTransformationMatrices()
    {
      List<double[]> stressPointTransformationMatrices = new List<double[]>();
      List<double[]> nodalTransformationMatrices = ComputeTheNodalTransformationMatrices();
      double[] xLR1;
      double[] xLR2;
      double[] xZeta;
      // Key is the in-plane point count and Value the through-thickness count; for Eltype26 this
      // call also sets Linearize to true.
      KeyValuePair<int, int> storsaltUt = GetElementStressPoints(out xLR1, out xLR2, out xZeta);
      // Any empty coordinate array means the integration rule is not usable, so nothing is
      // returned.
      if (xLR1.Length == 0 || xLR2.Length == 0 || xZeta.Length == 0)
      {
        throw new InvalidDataException(@"CurvedShellTransformation.ComputeTheStressPointTransformationMatrices -- " +
                              "Invalid data -- integration rule is not completely defined.");
      }
      // Eltype26 pairs xLR1[i] with xLR2[i], so there are Key in-plane points; with Key = 3 and
      // Value = 2 the result holds 6 matrices, thickness points varying fastest.
      if (typeof(T) == typeof(ShapeFunctionsEltype26))
      {
        int stressPointIndex = 0;
        for (int i = 0; i < storsaltUt.Key; i++)
        {
          var shapeFunctionData = _shapeFunction.Get(xLR1[i], xLR2[i]); ;
          for (int k = 0; k < storsaltUt.Value; k++)
          {
            if (_debugLevel > 0)
            {
              Sw.WriteLine();
              Sw.WriteLine(@"Integration point " + stressPointIndex.ToString(CultureInfo.InvariantCulture));
              Sw.Write(@"LR1 = " + xLR1[i].ToString(CultureInfo.InvariantCulture));
              Sw.Write(@" LR2 = " + xLR2[i].ToString(CultureInfo.InvariantCulture));
              Sw.WriteLine(@" ZE = " + xZeta[k].ToString(CultureInfo.InvariantCulture));
              Sw.WriteLine(@"Stress transformation matrix");
              Util.PrintMatrix(Sw, 3,
                   ComputeStressPointTransformationMatrix(nodalTransformationMatrices, shapeFunctionData, xZeta[k]));
            }
            stressPointTransformationMatrices.Add(ComputeStressPointTransformationMatrix(nodalTransformationMatrices, shapeFunctionData, xZeta[k]));
            stressPointIndex++;
          }
        }
      }
      else if (typeof(T) == typeof(ShapeFunctionsEltype28))
      {
        // Eltype28 uses a tensor grid, with eta outermost, then xi, then zeta; with Key = 3 and
        // Value = 2 this gives 3*3*2 = 18 matrices.
        int stressPointIndex = 0;
        for (int k = 0; k < storsaltUt.Key; k++)
        {
          // For Eltype28 the loop over eta uses the in-plane count from Key as its
          // bound.
          double ET = xLR2[k];
          for (int i = 0; i < storsaltUt.Key; i++)
          {
            double XI = xLR1[i];
            // Shape functions are evaluated once per in-plane point and reused for every zeta,
            // since only the thickness term changes with zeta.
            var shapeFunctionData = _shapeFunction.Get(xLR1[i], xLR2[k]); ;
            for (int l = 0; l < storsaltUt.Value; l++)
            {
              double ZE = xZeta[l];
              if (_debugLevel > 0)
              {

                Sw.WriteLine();
                Sw.WriteLine(@"Integration point " + stressPointIndex.ToString(CultureInfo.InvariantCulture));
                Sw.Write(@" XI = " + XI.ToString(CultureInfo.InvariantCulture));
                Sw.Write(@" ET = " + ET.ToString(CultureInfo.InvariantCulture));
                Sw.WriteLine(@" ZE = " + ZE.ToString(CultureInfo.InvariantCulture));

                Sw.WriteLine(@"Stress transformation matrix");
                Util.PrintMatrix(
                  Sw, 3, ComputeStressPointTransformationMatrix(nodalTransformationMatrices, shapeFunctionData, xZeta[l]));
              }
              stressPointTransformationMatrices.Add(ComputeStressPointTransformationMatrix(nodalTransformationMatrices, shapeFunctionData, xZeta[l]));
              stressPointIndex++;
            }
          }
        }
      }
      return stressPointTransformationMatrices;
    }

    /// <summary>
    /// Used only for diagnostic output and is null when the constructor without a writer is used.
    /// </summary>
    private StreamWriter Sw { get; }
    /// <summary>
    /// Fetches number of stress points in the element's plane and through its thickness from FE input data
    /// </summary>
    /// <param name="firstDirectionUnitStressPoints">unit coordinates in first direction</param>
    /// <param name="secondDirectionUnitStressPoints">unit coordinates in second direction</param>
    /// <param name="thirdDirectionThroughThicknessUnitStressPoints">unit coordinates in third direction (through the thickness)</param>
    /// <returns>A KeyValuePair -- where Key is number of stress points in the plane of the element and Value is the number of stress points through the element's thickness</returns>
    private KeyValuePair<int, int> GetElementStressPoints(out double[] firstDirectionUnitStressPoints,
                                                                out double[] secondDirectionUnitStressPoints,
                                                                out double[] thirdDirectionThroughThicknessUnitStressPoints)
    {
      // Eltype26 reads in-plane points as (AI, AJ) pairs, and its Jacobians are built from the
      // linear values from here on.
      if (typeof(T) == typeof(ShapeFunctionsEltype26))
      {
        Linearize = true;
        ElementStressPointsEltype26 stressPoints = new ElementStressPointsEltype26();
        var inPlaneData = stressPoints.GetDefaultInPlaneStressPoints();
        firstDirectionUnitStressPoints = inPlaneData.AI;
        secondDirectionUnitStressPoints = inPlaneData.AJ;
        var thicknessData = stressPoints.GetDefaultThroughThicknessStressPoints();
        thirdDirectionThroughThicknessUnitStressPoints = thicknessData.AI;
        return new KeyValuePair<int, int>(inPlaneData.NumberOfPoints, thicknessData.NumberOfPoints);
      }
      // Eltype28 returns the same AI array for both in-plane directions, which the caller combines
      // into a square grid.
      if (typeof(T) == typeof(ShapeFunctionsEltype28))
      {
        ElementStressPointsEltype28 stressPoints = new ElementStressPointsEltype28();
        var inPlaneData = stressPoints.GetDefaultInPlaneStressPoints();
        firstDirectionUnitStressPoints = inPlaneData.AI;
        secondDirectionUnitStressPoints = inPlaneData.AI;
        var thicknessData = stressPoints.GetDefaultThroughThicknessStressPoints();
        thirdDirectionThroughThicknessUnitStressPoints = thicknessData.AI;
        return new KeyValuePair<int, int>(inPlaneData.NumberOfPoints, thicknessData.NumberOfPoints);
      }
      // No other element type has a stress point rule here, so
      // ComputeTheStressPointTransformationMatrices throws for any other T.
      throw new InvalidOperationException(@"CurvedShellTransformation::GetElementStressPoints: " +
                                          @"Illegal shape function type for this operation. Only ShapeFunctionsEltype26 and ShapeFunctionsEltype28 are legal.");
    }
    /// <param name="zeta">Local z-coordinates of the stress point in [-1, 1]</param>
    private double[] ComputeStressPointTransformationMatrix(List<double[]> nodalTransformationMatrices,
                                                            List<IShapeFunctionData> shapeFunctionData,
                                                            double zeta)
    {
      // Builds the normal from the xi and eta tangents, takes x along the xi tangent and y as
      // normal cross x, then stores the three axes as columns.
      double[] XJ = ComputeTheJacobiMatrixInTheStressPoint(nodalTransformationMatrices, shapeFunctionData, zeta);
      //  Compute transformation matrix. This matrix transforms stresses in the (x,y,z) element local coordinate system at the stress
      //  point in question to the tangential cartesian system (x-y) in that stress point.
      //  First  column : vector in x-direction = VX1
      //  Second column : vector in y-tangent direction = VT2
      //  Third  column : vector in z-direction = VX3
      double[] XST = new double[9];
      // Cross product of the xi tangent (column 0) and the eta tangent (column 1), then
      // normalized.
      XST[6] = XJ[3] * XJ[7] - XJ[4] * XJ[6];
      XST[7] = XJ[1] * XJ[6] - XJ[0] * XJ[7];
      XST[8] = XJ[0] * XJ[4] - XJ[1] * XJ[3];
      double XSA = Math.Sqrt(XST[6] * XST[6] + XST[7] * XST[7] + XST[8] * XST[8]);
      XSA = 1.0 / XSA;
      XST[6] *= XSA;
      XST[7] *= XSA;
      XST[8] *= XSA;
      XSA = Math.Sqrt(XJ[0] * XJ[0] + XJ[3] * XJ[3] + XJ[6] * XJ[6]);
      XSA = 1.0 / XSA;
      XST[0] = XJ[0] * XSA;
      XST[1] = XJ[3] * XSA;
      XST[2] = XJ[6] * XSA;
      // Normal cross x, so y is perpendicular to both the normal and the xi tangent.
      XST[3] = XST[7] * XJ[6] - XJ[3] * XST[8];
      XST[4] = XJ[0] * XST[8] - XST[6] * XJ[6];
      XST[5] = XST[6] * XJ[3] - XJ[0] * XST[7];
      XSA = Math.Sqrt(XST[3] * XST[3] + XST[4] * XST[4] + XST[5] * XST[5]);
      XSA = 1.0 / XSA;
      XST[3] *= XSA;
      XST[4] *= XSA;
      XST[5] *= XSA;
      // 9-element version of stress transformation matrix
      return new double[9] { XST[0], XST[3], XST[6], XST[1], XST[4], XST[7], XST[2], XST[5], XST[8] };
    }

    /// <summary>
    /// Column 0 is the sum of dN/dxi times the nodal positions shifted along each node normal by
    /// zeta times half the thickness, column 1 the same with dN/deta, and column 2 the sum of N
    /// times half the thickness times the node normal. The result is row-major.
    /// </summary>
    public double[] ComputeTheJacobiMatrixInTheStressPoint(List<double[]> nodalTransformationMatrices, 
                                                            List<IShapeFunctionData> shapeFunctionData, double zeta)
    {
      double[] Jacobi = new double[9];
      int i = 0;
      // The number of nodal matrices, not _gcoord.Count, sets how many nodes are summed.
      foreach (var B in nodalTransformationMatrices)
      {
        // B[2], B[5], B[8] is column 2 of the nodal matrix, the node normal; zeta = 1 shifts the
        // point half a thickness along it and zeta = -1 the other way.
        double XX1 = _gcoord[i].Xcoord + zeta * _nodeThickness[i].Th * 0.5 * B[2];
        double XY1 = _gcoord[i].Ycoord + zeta * _nodeThickness[i].Th * 0.5 * B[5];
        double XZ1 = _gcoord[i].Zcoord + zeta * _nodeThickness[i].Th * 0.5 * B[8];
        double XF = 0.5 * _nodeThickness[i].Th;
        // The thickness column uses the shape function values themselves, not derivatives, so
        // Linearize only changes this term.
        if (Linearize)
        {
          XF = shapeFunctionData[i].f_lin * XF;
        }
        else
        {
          XF = shapeFunctionData[i].f * XF;
        }
        Jacobi[0] += shapeFunctionData[i].dx * XX1;
        Jacobi[3] += shapeFunctionData[i].dx * XY1;
        Jacobi[6] += shapeFunctionData[i].dx * XZ1;
        Jacobi[1] += shapeFunctionData[i].dy * XX1;
        Jacobi[4] += shapeFunctionData[i].dy * XY1;
        Jacobi[7] += shapeFunctionData[i].dy * XZ1;
        Jacobi[2] += XF * B[2];
        Jacobi[5] += XF * B[5];
        Jacobi[8] += XF * B[8];
        i++;
      }
      // Determinant by expansion along column 0, used only for the singularity check; the matrix
      // itself is returned unchanged.
      var XDT = Jacobi[0] * (Jacobi[4] * Jacobi[8] - Jacobi[7] * Jacobi[5]) +
                Jacobi[3] * (Jacobi[7] * Jacobi[2] - Jacobi[1] * Jacobi[8]) +
                Jacobi[6] * (Jacobi[1] * Jacobi[5] - Jacobi[4] * Jacobi[2]);
      const double EPSM = 2.2204460492503130808472633361816E-14;
      // A fixed absolute tolerance, so very small element dimensions can trip it even for a
      // well-shaped element.
      if (Math.Abs(XDT) < EPSM)
      {
        throw new InvalidOperationException("CurvedShellTransformation.ComputeTheJacobiMatrixInTheStressPoint -- "
                                          + "The Jacobi matrix is singular to working precision in the stress point.");
      }
      return Jacobi;
    }

    /// <summary>
    /// Sums the nodal positions weighted by dN/dxi and dN/deta to get the two surface tangents at
    /// the point where shapeFunctionData was evaluated.
    /// </summary>
    private double[] ComputeNodeTransformationMatrix(List<IShapeFunctionData> shapeFunctionData)
    {
      double XX1 = 0.0;
      double XY1 = 0.0;
      double XZ1 = 0.0;
      double XX2 = 0.0;
      double XY2 = 0.0;
      double XZ2 = 0.0;

      for (int i = 0; i < _shapeFunction.NumberOfUnitPoints; i++)
      {
        XX1 += _gcoord[i].Xcoord * shapeFunctionData[i].dx;
        XY1 += _gcoord[i].Ycoord * shapeFunctionData[i].dx;
        XZ1 += _gcoord[i].Zcoord * shapeFunctionData[i].dx;
        XX2 += _gcoord[i].Xcoord * shapeFunctionData[i].dy;
        XY2 += _gcoord[i].Ycoord * shapeFunctionData[i].dy;
        XZ2 += _gcoord[i].Zcoord * shapeFunctionData[i].dy;
      }
      // v1 is the xi tangent crossed with the eta tangent, the unnormalized surface normal.
      double[] v1 = new double[3] { XY1 * XZ2 - XY2 * XZ1, XX2 * XZ1 - XX1 * XZ2, XX1 * XY2 - XX2 * XY1 };
      // The normal is passed as the first argument (named v3 there) and the xi tangent as the
      // second (named vn1).
      if (_icodir <= 0)
      {
        double[] v3 = new double[3] { XX1, XY1, XZ1 };
        return ComputeTransformationMatrixOnIcodir0(v1, v3);
      }
      if (_icodir == 1 || _icodir == 2 || _icodir == 3)
      {
        return ComputeTransformationMatrixOnIcodir123(v1);
      }
      throw new InvalidOperationException(@"CurvedShellTransformation::ComputeNodeTransformationMatrix: Illegal value for ICODIR = " + _icodir.ToString(CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// Column 2 gets the unit first argument, column 0 the unit second argument, and column 1 their
    /// cross product. For a flat element with tangents (2,0,0) and (0,2,0), the normal (0,0,4)
    /// gives the identity matrix.
    /// </summary>
    public double[] ComputeTransformationMatrixOnIcodir0(double[] v3, double[] vn1)
    {
      double[] res = new double[9];
      double norm = Math.Pow((v3[0]), 2) + Math.Pow((v3[1]), 2) + Math.Pow((v3[2]), 2);
      norm = Math.Sqrt(norm);
      // Compared with _rref, not with an absolute value, so the check scales with element size.
      if (norm <= Math.Pow(10, -6) * _rref)
      {
        throw new InvalidOperationException(@"CurvedShellTransformation::ComputeTransformationMatrixOnIcodir0: V3 is too short compared to the reference vector -- which indicates an illegal element shape");
      }
      // Store positive z - direction of new system
      norm = 1 / norm;
      res[2] = v3[0] * norm; res[5] = v3[1] * norm; res[8] = v3[2] * norm;
      // When called from ComputeNodeTransformationMatrix, vn1 is the xi tangent, which is
      // perpendicular to the normal by construction of the cross product.
      norm = Math.Sqrt(vn1[0] * vn1[0] + vn1[1] * vn1[1] + vn1[2] * vn1[2]);
      norm = 1 / norm;
      // Store positive x - direction of new system
      res[0] = vn1[0] * norm;
      res[3] = vn1[1] * norm;
      res[6] = vn1[2] * norm;
      // Store positive y - direction of new system
      double[] V = new double[3];
      // z cross x, so the axes are right-handed without a further orthogonalization step.
      V[0] = v3[1] * vn1[2] - vn1[1] * v3[2];
      V[1] = v3[2] * vn1[0] - v3[0] * vn1[2];
      V[2] = v3[0] * vn1[1] - vn1[0] * v3[1];
      norm = Math.Sqrt(V[0] * V[0] + V[1] * V[1] + V[2] * V[2]);
      norm = 1 / norm;
      res[1] = V[0] * norm; res[4] = V[1] * norm; res[7] = V[2] * norm;
      return res;
    }

    /// <summary>
    /// Normalizes the normal into _localZAxis, rejects a normal nearly parallel to the chosen
    /// global axis, and builds the direction cosines from it.
    /// </summary>
    public double[] ComputeTransformationMatrixOnIcodir123(double[] v3)
    {
      double norm = Math.Pow((v3[0]), 2) + Math.Pow((v3[1]), 2) + Math.Pow((v3[2]), 2);
      norm = Math.Sqrt(norm);
      if (norm <= Math.Pow(10, -6) * _rref)
      {
        throw new InvalidOperationException(@"CurvedShellTransformation::ComputeTransformationMatrixOnIcodir123: V3 is too short compared to the reference vector -- which indicates an illegal element shape");
      }
      // _localZAxis is shared with the DirectionCosineOnIcodir methods and must be set before
      // ComputeDirectionCosineOnIcodir is called.
      _localZAxis = new double[3] { v3[0] / norm, v3[1] / norm, v3[2] / norm };
      // The norm of the normal's components off the chosen axis is the length of the projected
      // global axis; for icodir 1 and normal (1,0,0) it is 0 and the call throws.
      if (_icodir == 1 && Math.Sqrt(Math.Pow(_localZAxis[1], 2) + Math.Pow(_localZAxis[2], 2)) < Math.Pow(10, -3))
      {
        throw new InvalidOperationException(@"CurvedShellTransformation::ComputeTransformationMatrixOnIcodir123: For ICODIR = 1 -- Local z-axis too short");
      }
      if (_icodir == 2 && Math.Sqrt(Math.Pow(_localZAxis[0], 2) + Math.Pow(_localZAxis[2], 2)) < Math.Pow(10, -3))
      {
        throw new InvalidOperationException(@"CurvedShellTransformation::ComputeTransformationMatrixOnIcodir123: For ICODIR = 2 -- Local z-axis too short");
      }
      if (_icodir == 3 && Math.Sqrt(Math.Pow(_localZAxis[0], 2) + Math.Pow(_localZAxis[1], 2)) < Math.Pow(10, -3))
      {
        throw new InvalidOperationException(@"CurvedShellTransformation::ComputeTransformationMatrixOnIcodir123: For ICODIR = 3 -- Local z-axis too short");
      }
      // The direction cosines are built as rows; transposing puts the axes in columns, the same
      // layout the icodir 0 path returns.
      return Transpose3(ComputeDirectionCosineOnIcodir());
    }

    private static double[] Transpose3(double[] m)
    {
      return new double[9] { m[0], m[3], m[6], m[1], m[4], m[7], m[2], m[5], m[8] };
    }

    /// <summary>
    /// Only icodir 1 to 3 reach this switch from ComputeTransformationMatrixOnIcodir123.
    /// </summary>
    private double[] ComputeDirectionCosineOnIcodir()
    {
      switch (_icodir)
      {
        case 1:
          return DirectionCosineOnIcodir_1();
        case 2:
          return DirectionCosineOnIcodir_2();
        case 3:
          return DirectionCosineOnIcodir_3();
        default:
          return new double[0];
      }
    }

    /// <summary>
    /// Row 2 is the unit normal n, row 0 is global X minus its component along n, and row 1 is n
    /// cross X. Rows 0 and 1 both have length sqrt(ny^2 + nz^2). With n = (0,0,1) the result is the
    /// identity.
    /// </summary>
    private double[] DirectionCosineOnIcodir_1()
    {
      double[] res = new double[9];
      // Store positive z-direction of the new system
      res[6] = _localZAxis[0]; res[7] = _localZAxis[1]; res[8] = _localZAxis[2];
      // Store positive x-direction of the new system
      res[3] = 0.0;
      res[4] = res[8]; res[5] = -res[7];
      // Store positive y-direction of the new system
      res[0] = res[8] * res[8] + res[7] * res[7];
      res[1] = -res[7] * res[6]; res[2] = -res[6] * res[8];
      return res;
    }
    /// <summary>
    /// Same pattern for global Y: row 0 is Y minus its component along n, and row 1 is n cross Y,
    /// each of length sqrt(nx^2 + nz^2).
    /// </summary>
    private double[] DirectionCosineOnIcodir_2()
    {
      double[] res = new double[9];
      // Store positive z-direction of the new system
      res[6] = _localZAxis[0]; res[7] = _localZAxis[1]; res[8] = _localZAxis[2];
      // Store positive x-direction of the new system
      res[3] = -res[8]; res[4] = 0.0; res[5] = res[6];
      // Store positive y-direction of the new system
      res[0] = -res[6] * res[7];
      res[1] = res[8] * res[8] + res[6] * res[6];
      res[2] = -res[8] * res[7];
      return res;
    }
    /// <summary>
    /// Same pattern for global Z: row 0 is Z minus its component along n, and row 1 is n cross Z,
    /// each of length sqrt(nx^2 + ny^2).
    /// </summary>
    private double[] DirectionCosineOnIcodir_3()
    {
      double[] res = new double[9];
      // Store positive z-direction of the new system
      res[6] = _localZAxis[0]; res[7] = _localZAxis[1]; res[8] = _localZAxis[2];
      // Store positive x-direction of the new system
      res[3] = res[7]; res[4] = -res[6]; res[5] = 0.0;
      // Store positive y-direction of the new system
      res[0] = -res[6] * res[8];
      res[1] = -res[7] * res[8];
      res[2] = res[7] * res[7] + res[6] * res[6];
      return res;
    }

    /// <summary>
    /// Every constructor sets _debugLevel to 0, and _icodir is limited to 0 to 3 by the
    /// constructors that take it.
    /// </summary>
    private readonly int _debugLevel; private readonly int _icodir;
    private readonly T _shapeFunction;
    private readonly List<Gcoord> _gcoord; private readonly List<Gelth> _nodeThickness;
    /// <summary>
    /// Set once from the node geometry and used only as the scale in the normal-length checks.
    /// </summary>
    private readonly double _rref;
    /// <summary>
    /// Written by ComputeTransformationMatrixOnIcodir123 for each node and read right after by the
    /// direction cosine builders, so it only holds the last node processed.
    /// </summary>
    private double[] _localZAxis;
  }
}
