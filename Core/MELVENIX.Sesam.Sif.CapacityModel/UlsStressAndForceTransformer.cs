/*
 * Rotates the in-plane stress and force results of shell elements into another coordinate system,
 * given as a 3×3 transformation stored as nine doubles. Each public overload walks the input
 * states in order and calls TransformStresses, plus TransformForces when forces were computed. It
 * then builds a new state through ElementStressAndForceFactory with the original point, complex
 * flag and component descriptors. Stresses are expanded into a 3×3 row-major tensor, passed
 * through MatVecOps.MatrixMultiplyPrePostTrans, checked for out-of-plane terms by
 * CheckForPlaneStressState, and packed back; imaginary parts are transformed the same way only for
 * complex states.
 */
using System;
using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel;
/// <summary>
/// UlsStressTransformation
/// </summary>
public class UlsStressAndForceTransformer
{
    /// <summary>
    /// Constant double 
    /// </summary>
    private const double Delta = 0.000001;

    /// <summary>
    /// GetTransformedStressesAndForces
    /// </summary>
    /// <param name="elementStressAndForce"></param>
    /// <param name="compositeTransformation"></param>
    /// <param name="sesamCoreUlsWarning"></param>
    /// <param name="ignorePlaneStressStateError"></param>
    /// <returns></returns>
    public List<IElementStressAndForce> GetTransformedStressesAndForces(List<IElementStressAndForce> elementStressAndForce, double[] compositeTransformation, SesamCoreUlsWarning sesamCoreUlsWarning, UlsThisModelEnums.UlsIgnorePlaneStressStateError ignorePlaneStressStateError)
    {
        // Holds one new state per input state, in input order.
        List<IElementStressAndForce> transformedStressesAndForce = new();

        foreach (var stressAndForceState in elementStressAndForce)
        {
            // If the plane-stress check fails while ignorePlaneStressStateError is No, it throws
            // here and the whole list is abandoned.
            var (stressReal, stressImag) = TransformStresses(stressAndForceState, compositeTransformation, sesamCoreUlsWarning, ignorePlaneStressStateError);

            // States without forces are rebuilt through the stress-only factory overload, so no
            // force arrays are passed on.
            if (stressAndForceState.ForcesAreComputed)
            {
                var (forceReal, forceImag) = TransformForces(stressAndForceState, compositeTransformation);

                IElementStressAndForce cornerStressAndForce
                    = ElementStressAndForceFactory.Create(stressAndForceState.Point,
                                                          stressAndForceState.Complex,
                                                          stressAndForceState.StressComponents,
                                                          stressReal,
                                                          stressImag,
                                                          stressAndForceState.ForceComponents,
                                                          forceReal,
                                                          forceImag);
                transformedStressesAndForce.Add(cornerStressAndForce);
            }
            else
            {
                IElementStressAndForce cornerStressAndForce
                    = ElementStressAndForceFactory.Create(stressAndForceState.Point,
                                                          stressAndForceState.Complex,
                                                          stressAndForceState.StressComponents,
                                                          stressReal,
                                                          stressImag);
                transformedStressesAndForce.Add(cornerStressAndForce);
            }
        }

        return transformedStressesAndForce;
    }

    /// <summary>
    /// GetTransformedStressesAndForces
    /// </summary>
    /// <param name="elementStressAndForce"></param>
    /// <param name="compositeTransformations"></param>
    /// <param name="sesamCoreUlsWarning"></param>
    /// <param name="ignorePlaneStressStateError"></param>
    /// <returns></returns>
    /// <exception cref="SesamCoreUlsCapacityModelException"></exception>
    public List<IElementStressAndForce> GetTransformedStressesAndForces(List<IElementStressAndForce> elementStressAndForce, List<double[]> compositeTransformations, SesamCoreUlsWarning sesamCoreUlsWarning, UlsThisModelEnums.UlsIgnorePlaneStressStateError ignorePlaneStressStateError)
    {
        // States and transformations are paired by position, so the two lists must have the same
        // length; this check runs before any state is transformed.
        if (elementStressAndForce.Count != compositeTransformations.Count)
        {
            throw new SesamCoreUlsCapacityModelException("UlsStressTransformation.GetTransformedStressesAndForces -- Number of stress states is not equal to the number of transformations.");
        }

        List<IElementStressAndForce> transformedStressesAndForce = new();

        // Index into compositeTransformations, advanced once per state so that state i uses
        // transformation i.
        int transformationIndex = 0;

        foreach (var stressAndForceState in elementStressAndForce)
        {
            var (stressReal, stressImag) = TransformStresses(stressAndForceState, compositeTransformations[transformationIndex], sesamCoreUlsWarning, ignorePlaneStressStateError);

            if (stressAndForceState.ForcesAreComputed)
            {
                var (forceReal, forceImag) = TransformForces(stressAndForceState, compositeTransformations[transformationIndex]);

                IElementStressAndForce cornerStressAndForce
                    = ElementStressAndForceFactory.Create(stressAndForceState.Point,
                                                          stressAndForceState.Complex,
                                                          stressAndForceState.StressComponents,
                                                          stressReal,
                                                          stressImag,
                                                          stressAndForceState.ForceComponents,
                                                          forceReal,
                                                          forceImag);
                transformedStressesAndForce.Add(cornerStressAndForce);
            }
            else
            {
                IElementStressAndForce cornerStressAndForce
                    = ElementStressAndForceFactory.Create(stressAndForceState.Point,
                                                          stressAndForceState.Complex,
                                                          stressAndForceState.StressComponents,
                                                          stressReal,
                                                          stressImag);
                transformedStressesAndForce.Add(cornerStressAndForce);
            }

            transformationIndex++;
        }

        return transformedStressesAndForce;
    }

    /// <summary>
    /// TransformStresses
    /// </summary>
    /// <param name="stressAndForceState"></param>
    /// <param name="compositeTransformation"></param>
    /// <param name="sesamCoreUlsWarning"></param>
    private static (double[], double[]) TransformStresses(IElementStressAndForce stressAndForceState, double[] compositeTransformation, SesamCoreUlsWarning sesamCoreUlsWarning, UlsThisModelEnums.UlsIgnorePlaneStressStateError ignorePlaneStressStateError)
    {
        // Expands the three stored stress components into a symmetric 3×3 row-major tensor.
        // Component 0 goes to (0,0), component 1 to (1,1) and component 2 to both (0,1) and (1,0),
        // and the third row and column are zero; for example, {10, 20, 5} becomes {10, 5, 0, 5,
        // 20, 0, 0, 0, 0}.
        double[] stressState = new double[9];
        stressState[0] = stressAndForceState.StressReal[0];
        stressState[1] = stressAndForceState.StressReal[2];
        stressState[2] = 0.0;
        stressState[3] = stressAndForceState.StressReal[2];
        stressState[4] = stressAndForceState.StressReal[1];
        stressState[5] = 0.0;
        stressState[6] = 0.0;
        stressState[7] = 0.0;
        stressState[8] = 0.0;

        // Sigma		Sigma		Zero
        // Sigma		Sigma		Zero
        // Zero			Zero		Zero
        double[] stress_Real = MatVecOps.MatrixMultiplyPrePostTrans(3, compositeTransformation, stressState);

        // Must run on the full nine-entry result before packing, because the packing below keeps
        // only entries 0, 4 and 1 and drops the out-of-plane entries this check inspects.
        CheckForPlaneStressState(stress_Real, sesamCoreUlsWarning, ignorePlaneStressStateError);
        // Packs the result back into the input order: entry 0 (row 0, column 0), entry 4 (row 1,
        // column 1) and entry 1 (row 0, column 1).
        double[] stressReal = 
        [
            stress_Real[0],
            stress_Real[4],
            stress_Real[1]
        ];

        // The stressState buffer is reused, and all nine entries are rewritten, so no real-part
        // value is left in the imaginary transform.
        if (stressAndForceState.Complex)
        {
            stressState[0] = stressAndForceState.StressImag[0];
            stressState[1] = stressAndForceState.StressImag[2];
            stressState[2] = 0.0;
            stressState[3] = stressAndForceState.StressImag[2];
            stressState[4] = stressAndForceState.StressImag[1];
            stressState[5] = 0.0;
            stressState[6] = 0.0;
            stressState[7] = 0.0;
            stressState[8] = 0.0;

            // Sigma		Sigma		Zero
            // Sigma		Sigma		Zero
            // Zero			Zero		Zero
            double[] stress_Imag = MatVecOps.MatrixMultiplyPrePostTrans(3, compositeTransformation, stressState);

            CheckForPlaneStressState(stress_Imag, sesamCoreUlsWarning, ignorePlaneStressStateError);

            double[] stressImag =
            [
                stress_Imag[0],
                stress_Imag[4],
                stress_Imag[1]
            ];

            return (stressReal, stressImag);
        }
        else
        {
            // For real-only states the imaginary array is passed through as it is, neither
            // transformed nor copied.
            var stressImag = stressAndForceState.StressImag;
            return (stressReal, stressImag);
        }
    }

    /// <summary>
    /// TransformForces
    /// </summary>
    /// <param name="stressAndForceState"></param>
    /// <param name="compositeTransformation"></param>
    private static (double[], double[]) TransformForces(IElementStressAndForce stressAndForceState, double[] compositeTransformation)
    {
        // Places force components 0, 1 and 2 into a symmetric matrix built on the first row and
        // column. Component 0 goes to (0,0), component 1 to (0,1) and (1,0), component 2 to (0,2)
        // and (2,0), and every other entry is zero; for example, {1, 2, 3, …} gives {1, 2, 3, 2,
        // 0, 0, 3, 0, 0}.
        double[] forceState = new double[9];
        forceState[0] = stressAndForceState.ForceReal[0];
        forceState[1] = stressAndForceState.ForceReal[1];
        forceState[2] = stressAndForceState.ForceReal[2];
        forceState[3] = stressAndForceState.ForceReal[1];
        forceState[4] = 0.0;
        forceState[5] = 0.0;
        forceState[6] = stressAndForceState.ForceReal[2];
        forceState[7] = 0.0;
        forceState[8] = 0.0;

        double[] force_Mx_My_Mxy_Myx_Vx_Vy = MatVecOps.MatrixMultiplyPrePostTrans(3, compositeTransformation, forceState);

        // Reuses the buffer for components 3, 4 and 5 in the same layout; every entry is
        // rewritten, so nothing from the first group remains.
        forceState[0] = stressAndForceState.ForceReal[3];
        forceState[1] = stressAndForceState.ForceReal[4];
        forceState[2] = stressAndForceState.ForceReal[5];
        forceState[3] = stressAndForceState.ForceReal[4];
        forceState[4] = 0.0;
        forceState[5] = 0.0;
        forceState[6] = stressAndForceState.ForceReal[5];
        forceState[7] = 0.0;
        forceState[8] = 0.0;

        double[] force_nx_ny_nxy_nyx_Qx_Qy = MatVecOps.MatrixMultiplyPrePostTrans(3, compositeTransformation, forceState);

        // Keeps only the first row of each product: entries 0, 1 and 2 of the first group, then
        // entries 0, 1 and 2 of the second, giving six components in the input order. Unlike the
        // stresses, these products are not passed to the plane check.
        double[] forceReal =
        [
            force_Mx_My_Mxy_Myx_Vx_Vy[0],
            force_Mx_My_Mxy_Myx_Vx_Vy[1],
            force_Mx_My_Mxy_Myx_Vx_Vy[2],
            force_nx_ny_nxy_nyx_Qx_Qy[0],
            force_nx_ny_nxy_nyx_Qx_Qy[1],
            force_nx_ny_nxy_nyx_Qx_Qy[2]
        ];

        // Imaginary forces repeat both groups with the same buffer and layout; for real-only
        // states ForceImag is returned unchanged.
        if (stressAndForceState.Complex)
        {
            forceState[0] = stressAndForceState.ForceImag[0];
            forceState[1] = stressAndForceState.ForceImag[1];
            forceState[2] = stressAndForceState.ForceImag[2];
            forceState[3] = stressAndForceState.ForceImag[1];
            forceState[4] = 0.0;
            forceState[5] = 0.0;
            forceState[6] = stressAndForceState.ForceImag[2];
            forceState[7] = 0.0;
            forceState[8] = 0.0;

            double[] force_Mx_My_Mxy_Myx_Vx_Vy_Imag = MatVecOps.MatrixMultiplyPrePostTrans(3, compositeTransformation, forceState);

            forceState[0] = stressAndForceState.ForceImag[3];
            forceState[1] = stressAndForceState.ForceImag[4];
            forceState[2] = stressAndForceState.ForceImag[5];
            forceState[3] = stressAndForceState.ForceImag[4];
            forceState[4] = 0.0;
            forceState[5] = 0.0;
            forceState[6] = stressAndForceState.ForceImag[5];
            forceState[7] = 0.0;
            forceState[8] = 0.0;

            double[] force_nx_ny_nxy_nyx_Qx_Qy_Imag = MatVecOps.MatrixMultiplyPrePostTrans(3, compositeTransformation, forceState);

            double[] forceImag =
            [
                force_Mx_My_Mxy_Myx_Vx_Vy_Imag[0],
                force_Mx_My_Mxy_Myx_Vx_Vy_Imag[1],
                force_Mx_My_Mxy_Myx_Vx_Vy_Imag[2],
                force_nx_ny_nxy_nyx_Qx_Qy_Imag[0],
                force_nx_ny_nxy_nyx_Qx_Qy_Imag[1],
                force_nx_ny_nxy_nyx_Qx_Qy_Imag[2],
            ];

            return (forceReal, forceImag);
        }
        else
        {
            var forceImag = stressAndForceState.ForceImag;
            return (forceReal, forceImag);
        }
    }

    /// <summary>
    /// Check plane stress state
    /// </summary>
    /// <param name="transformedStressState"> The requested value </param>
    /// <param name="sesamCoreUlsWarning"> sesamCoreUlsWarning </param>
    /// <param name="ignorePlaneStressStateError"> Ignore plane stress state error </param>
    /// <exception cref="SesamCoreUlsCapacityModelException"></exception>
    private static void CheckForPlaneStressState(IReadOnlyList<double> transformedStressState, SesamCoreUlsWarning sesamCoreUlsWarning, UlsThisModelEnums.UlsIgnorePlaneStressStateError ignorePlaneStressStateError)
    {
        // The largest magnitude among the in-plane entries (0,0), (1,1) and (0,1) sets the scale
        // for the check.
        double maxValue = Math.Abs(transformedStressState[0]);
        maxValue = Math.Max(maxValue, Math.Abs(transformedStressState[4]));
        maxValue = Math.Max(maxValue, Math.Abs(transformedStressState[1]));

        // If every in-plane entry is at most 1e-6, the check is skipped, so near-zero results
        // never raise an error.
        if (maxValue > Delta)
        {
            // The limit is relative: for example, a largest in-plane value of 200 gives a limit of
            // 200 × 1e-6 = 0.0002, so an out-of-plane entry of 0.001 fails.
            maxValue *= Delta;

            // Checks the third-row and third-column entries (0,2), (1,2), (2,0), (2,1) and (2,2).
            // Entry 3, the (1,0) shear, mirrors entry 1 and belongs to the plane.
            if (Math.Abs(transformedStressState[2]) > maxValue ||
                Math.Abs(transformedStressState[5]) > maxValue ||
                Math.Abs(transformedStressState[6]) > maxValue ||
                Math.Abs(transformedStressState[7]) > maxValue ||
                Math.Abs(transformedStressState[8]) > maxValue)
            {
                string errorMessage = "The transformed stress state is not plane.";
                // With No, the first failing state throws. Any other setting records the message
                // on sesamCoreUlsWarning, and the transformation goes on with the out-of-plane
                // entries dropped.
                if (ignorePlaneStressStateError == UlsThisModelEnums.UlsIgnorePlaneStressStateError.No)
                {
                    throw new SesamCoreUlsCapacityModelException(errorMessage);
                }
                else
                {
                    sesamCoreUlsWarning.UpdatePlaneStressStateWarningMessage(errorMessage);
                }
            }
        }
    }
}
