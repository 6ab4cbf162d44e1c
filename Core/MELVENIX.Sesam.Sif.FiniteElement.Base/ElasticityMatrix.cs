/*
 * Builds plane stress and plane strain elasticity matrices from the material records given to a
 * constructor. Each constructor rebuilds its own record from the input's data array and sets only
 * its own fields, leaving the rest null. The isotropic methods need the Misosel constructor, the
 * Gcoord-based methods a Morsmel one, and the method taking T a Morssel one. Results are flat
 * double arrays laid out by Index, which is 1-based and column-major.
 */
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.DataTypes.Helpers;

namespace MELVENIX.Sesam.Sif.FiniteElement.Base;

/// <summary>
/// Gives the elasticity matrix of the material
/// </summary>
public class ElasticityMatrix
{
    public ElasticityMatrix(Misosel material)
    {
        misosel = new Misosel();
        misosel.InitializeSif(material.GetSifDataArray());
    }

    public ElasticityMatrix(Morsmel material)
    {
        morsmel = new Morsmel();
        morsmel.InitializeSif(material.GetSifDataArray());
        mtrmel = new Mtrmel();
        // With no angle record given, a fixed default Mtrmel is built, so the Gcoord-based method
        // can still read AngleInRadians.
        mtrmel.InitializeSif([-1.0, 0.0]);
    }

    public ElasticityMatrix(Morsmel material, Mtrmel materialAngle)
    {
        morsmel = new Morsmel();
        morsmel.InitializeSif(material.GetSifDataArray());
        mtrmel = new Mtrmel();
        mtrmel.InitializeSif(materialAngle.GetSifDataArray());
    }

    public ElasticityMatrix(Morssel material)
    {
        morssel = new Morssel();
        morssel.InitializeSif(material.GetSifDataArray());
        mtrsel = new Mtrsel();
        mtrsel.InitializeSif([-1.0, 0.0, 0.0]);
    }

    public ElasticityMatrix(Morssel material, Mtrsel materialAngle)

    {
        morssel = new Morssel();
        morssel.InitializeSif(material.GetSifDataArray());
        mtrsel = new Mtrsel();
        mtrsel.InitializeSif(materialAngle.GetSifDataArray());
    }

    private Misosel misosel { get; set; }

    private Morsmel morsmel { get; set; }

    private Mtrmel mtrmel { get; set; }

    private Morssel morssel { get; set; }

    private Mtrsel mtrsel { get; set; }

    private const int nRows = 3;

    /// <summary>
    /// T and morssel.Q go through MatrixVectorMultiplyTransA, and ComputeGamma turns the result
    /// into an angle. Adding the Mtrsel angle gives DELTA. D is the rearranged expanded Morssel
    /// matrix for idx, pre- and post-multiplied by the block diagonal transformation of DELTA. A is
    /// returned as well.
    /// </summary>
    public void AnIsotropicPlaneStress(out double[] D, out double DELTA, out double[] A, double[] T, int idx = 0)
    {
        var smh = new SifMaterialHelpers();
        var gamma = smh.ComputeGamma(MatVecOps.MatrixVectorMultiplyTransA(nRows, T, morssel.Q, 0));

        DELTA = gamma + mtrsel.AngleInRadians;
        A = smh.ComputeNormalStressTransformation(DELTA);

        D = MatVecOps.MatrixMultiplyPrePostSpecial_BSym(
            smh.ComputeTheBlockDiagonalStressTransformation(DELTA),
            morssel.GetTheExpandedDMatrixRearrangedSym(idx));
    }

    public double[] IsotropicPlaneStress() => IsotropicPlaneStress(misosel);

    /// <summary>
    /// c = E/(1-ν²), D12 = cν, D33 = c(1-ν)/2, which equals E/(2(1+ν)). Example: E=200000, ν=0.3
    /// gives c=219780.2, D12=65934.1, D33=76923.1. ν=±1 makes the divisor zero.
    /// </summary>
    public static double[] IsotropicPlaneStress(ISifElasticMaterial misosel)
    {
        var ret = new double[9];

        var c = misosel.Young / (1 - Math.Pow(misosel.Poiss, 2));
        var D12 = c * misosel.Poiss;
        var D33 = c * (1 - misosel.Poiss) * 0.5;

        ret[Index(1, 1)] = c;
        ret[Index(1, 2)] = D12;
        ret[Index(1, 3)] = 0;
        ret[Index(2, 1)] = D12;
        ret[Index(2, 2)] = c;
        ret[Index(2, 3)] = 0;
        ret[Index(3, 1)] = 0;
        ret[Index(3, 2)] = 0;
        ret[Index(3, 3)] = D33;
        return ret;
    }

    public double[] IsotropicPlaneStress5x5() => IsotropicPlaneStress5X5(misosel);

    /// <summary>
    /// The 3x3 plane stress block sits top-left. (4,4) and (5,5) hold the transverse shear terms,
    /// and every other entry keeps the array's default zero.
    /// </summary>
    public static double[] IsotropicPlaneStress5X5(ISifElasticMaterial misosel, double shearConstant = 0.8333333333333334)
    {
        const int ld = 5;
        var DeltaShearMatrix = new double[ld * ld];
        var C = misosel.Young / (1 - Math.Pow(misosel.Poiss, 2));
        var D12 = C * misosel.Poiss;
        var D33 = C * (1 - misosel.Poiss) * 0.5;
        // The shear term is D33 scaled by shearConstant. Example:
        // D33=76923.1 gives SS=76923.1, and with the default 5/6 the result is 64102.6.
        var SS = D33;
        // Isotropic membrane stresses
        DeltaShearMatrix[Index(1, 1, ld)] = C;
        DeltaShearMatrix[Index(1, 2, ld)] = D12;
        DeltaShearMatrix[Index(1, 3, ld)] = 0;

        DeltaShearMatrix[Index(2, 1, ld)] = D12;
        DeltaShearMatrix[Index(2, 2, ld)] = C;
        DeltaShearMatrix[Index(2, 3, ld)] = 0;

        DeltaShearMatrix[Index(3, 1, ld)] = 0;
        DeltaShearMatrix[Index(3, 2, ld)] = 0;
        DeltaShearMatrix[Index(3, 3, ld)] = D33;

        // Isotropic transverse shear stresses
        DeltaShearMatrix[Index(4, 4, ld)] = SS * shearConstant;
        DeltaShearMatrix[Index(5, 5, ld)] = SS * shearConstant;
        return DeltaShearMatrix;
    }

    /// <summary>
    /// c = E(1-ν)/((1+ν)(1-2ν)) and c12 = cν/(1-ν). Example: E=200000, ν=0.3 gives c=269230.8 and
    /// c12=115384.6. The shear term is read from misosel.Shear, not derived from E and ν. ν=0.5
    /// makes 1-2ν zero.
    /// </summary>
    public double[] IsotropicPlaneStrain()
    {
        var ret = new double[9];
        var c = misosel.Young * ((1 - misosel.Poiss) / (1 + misosel.Poiss)) / (1 - 2 * misosel.Poiss);
        var c12 = c * misosel.Poiss / (1 - misosel.Poiss);


        var G = misosel.Shear;

        ret[Index(1, 1)] = c;
        ret[Index(1, 2)] = c12;
        ret[Index(1, 3)] = 0;

        ret[Index(2, 1)] = c12;
        ret[Index(2, 2)] = c;
        ret[Index(2, 3)] = 0;

        ret[Index(3, 1)] = 0;
        ret[Index(3, 2)] = 0;
        ret[Index(3, 3)] = G;

        return ret;
    }

    /// <summary>
    /// An Isotropic Plane Stress case using Morsmel
    /// </summary>
    public double[] AnIsotropicPlaneStress(out double angle, List<Gcoord> gcoord)
    {
        // Needs at least three nodes, or Transformation throws. The angle is ComputeGamma of T
        // times morsmel.Q plus the Mtrmel angle, and its normal stress transformation wraps the
        // expanded Morsmel matrix.
        var t = new Transformation(gcoord);
        var q1 = MatVecOps.MatrixVectorMultiply(3, t.T, morsmel.Q);
        var SMH = new SifMaterialHelpers();
        angle = SMH.ComputeGamma(q1) + mtrmel.AngleInRadians;
        var A = SMH.ComputeNormalStressTransformation(angle);
        var expandedD = morsmel.GetTheExpandedDMatrix();
        return MatVecOps.MatrixMultiplyPreTransPost(nRows, A, expandedD);
    }

    /// <summary>
    /// An Isotropic Plane Strain case using Morsmel
    /// </summary>
    public double[] AnIsotropicPlaneStrain(out double angle, List<Gcoord> gcoord)
    {
        // Returns exactly the plane stress matrix and angle.
        return AnIsotropicPlaneStress(out angle, gcoord);
    }

    /// <summary>
    /// Maps 1-based (i, j) to a column-major offset, so Index(2, 1) is 1, Index(1, 2) is 3, and
    /// with ld=5 Index(4, 4) is 18.
    /// </summary>
    private static int Index(int i, int j, int ld = 3)
    {
        return (j - 1) * ld + (i - 1);
    }
}
