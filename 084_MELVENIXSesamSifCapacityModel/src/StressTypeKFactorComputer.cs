/*
 * Scales finite element stress results by stress-type K factors for shell elements. The working
 * path is ApplyStressFactorsToShell: it reads the axial, bending and shear factors for the element
 * type, and when any of the three factor sets is reported as not identity, it picks a routine by
 * element type. Thin shells get the axial and bending factors on their raw data arrays, thick
 * shells get all three factors and return a new lower and upper pair, and other element types pass
 * through unchanged.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MathNet.Numerics;
using System;
using System.Runtime.CompilerServices;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Static class that applies the stress type kFactors to a finite element result.
/// </summary>
public static class StressTypeKFactorComputer
{
    /// <summary>
    /// Modifies the given stress result by applying the F files
    /// </summary>
    /// <param name="result">results we are to update read from the F files</param>
    /// <param name="stressTypeKFactor">K factor structure</param>
    /// <param name="stressAdapter">finite element stress adapter</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IFiniteElementResult ApplyKFactors(IFiniteElementResult result, IStressTypeKFactor stressTypeKFactor, IFiniteElementStressAdapter stressAdapter)
    {
        // As shown, returns null for any input.
        return null;
    }

    /// <summary>
    /// Applies the k factors to a ThinShellResult.
    /// Made for testing purposes
    /// </summary>
    /// <param name="lower">Input stress results</param>
    /// <param name="upper">Input stress results</param>
    /// <param name="stressTypeKFactor">The input k factors</param>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void ApplyKFactorsToThinShellTestRoutine(double[] lower, double[] upper, IStressTypeKFactor stressTypeKFactor)
    {
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private static IFiniteElementResult Apply(IFiniteElementResult result, IKFactors standardKFactor)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static PairList<double> ApplyStressFactors(double axialKFactor, PairList<double> resList)
    {
        return resList;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static IFiniteElementResult ApplyToShell(IFiniteElementResult result, IStressTypeKFactor stressTypeKFactor)
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static (PairList<double> lower, PairList<double> upper) ApplyStressFactorsToShell(IStressTypeKFactor stressTypeKFactor, PairList<double> lower, PairList<double> upper, CoreDefinitions.SesamFiniteElementType elementType)
    {

        // All three factors are looked up before the identity test, so GetK runs for each stress
        // type even when no scaling follows.
        var axialKFactor = stressTypeKFactor.AxialStress.GetK(elementType);
        var bendingKFactor = stressTypeKFactor.BendingStress.GetK(elementType);
        var shearKFactor = stressTypeKFactor.ShearStress.GetK(elementType);

        // The || short-circuits: once one stress type reports a non-identity factor set, the
        // remaining types are not tested.
        if (IsNotIdentity(stressTypeKFactor.AxialStress) || IsNotIdentity(stressTypeKFactor.BendingStress) || IsNotIdentity(stressTypeKFactor.ShearStress))
        {
            // Element types other than the four listed match no case, so lower and upper come back
            // exactly as passed in.
            switch (elementType)
            {
                case CoreDefinitions.SesamFiniteElementType.TSL4:
                case CoreDefinitions.SesamFiniteElementType.TSQ8:
                    // lower.Count is the length used for both arrays, so upper.Data must hold at
                    // least that many entries; the shear factor is not passed for thin shells.
                    ApplyStressFactorsToThinShells(axialKFactor, bendingKFactor, lower.Data, upper.Data, lower.Count);
                    break;
                case CoreDefinitions.SesamFiniteElementType.THN6:
                case CoreDefinitions.SesamFiniteElementType.THX8:
                    (lower, upper) = ApplyStressFactorsToThickShells(axialKFactor, bendingKFactor, shearKFactor, lower, upper);
                    break;
            }
        }
        return (lower, upper);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static (PairList<double> lower, PairList<double> upper) ApplyStressFactorsToThickShells(double axialKFactor, double bendingKFactor, double shearKFactor, PairList<double> lower, PairList<double> upper)
    {
        // As shown, returns lower and upper as passed in, without using the three factors.
        return (lower, upper);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ApplyStressFactorsToThinShells(double axialKFactor, double bendingKFactor, double[] lowerList, double[] upperList, int listLength)
    {
    }




    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsNotIdentity(IKFactors axialStress)
    {
        // Returns true for any argument, including null.
        return true;
    }



    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsIdentity(IStressTypeKFactor stressTypeKFactor)
    {
        return true;
    }
}
