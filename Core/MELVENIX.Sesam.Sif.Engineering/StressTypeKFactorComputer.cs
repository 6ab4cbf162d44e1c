/*
 * Scales finite-element stress components by separate axial, bending and shear factors, each read
 * from an IKFactors as ResultingKFactor. Callers holding raw plane-stress arrays use
 * ApplyToMembraneState or ApplyToBendingState, which change those arrays in place. Callers holding
 * a result object use ApplyKFactorsToStresses, which routes membrane and solid elements to Apply
 * and shells to ApplyToShell, then writes the new lists back. Shell paths split each lower/upper
 * normal stress into a mean and a half-difference, scale these separately and recombine them. When
 * every relevant factor is exactly 1, the list paths copy the input and the in-place paths leave
 * it untouched.
 */
namespace MELVENIX.Sesam.Sif.Engineering;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.CapacityModel;


/// <summary>
/// Holds no state; the in-place methods change the caller's arrays, while Apply, ApplyToShell and
/// CopyList return newly built lists and arrays.
/// </summary>
public static class StressTypeKFactorComputer
{
    /// <summary>
    /// Expects normal, normal and shear at indices 0, 1 and 2, and scales the array in place: both
    /// normals by the axial factor, index 2 by the shear factor. The bending factor is not
    /// consulted here. If both factors equal 1, the array is left unchanged. Example: {100, 50, 20}
    /// with axial 1.2 and shear 1.5 becomes {120, 60, 30}.
    /// </summary>
    public static void ApplyToMembraneState(double[] planeStressState, IStressTypeKFactor stressTypeKFactor)
    {
        // Apply the K-factors to the membrane stress state

        // Check if any K-factors differ from 1
        if (IsNotIdentity(stressTypeKFactor.AxialStress) || IsNotIdentity(stressTypeKFactor.ShearStress))
        {
            // At least one K-factor differs from 1
            // Apply the resulting K-factors to the normal and shear membrane stress state
            planeStressState[0] *= stressTypeKFactor.AxialStress.ResultingKFactor;
            planeStressState[1] *= stressTypeKFactor.AxialStress.ResultingKFactor;
            planeStressState[2] *= stressTypeKFactor.ShearStress.ResultingKFactor;
        }
    }

    /// <summary>
    /// Treats side A and side B (normal, normal, shear at indices 0, 1, 2) as the two faces of a
    /// layer and changes both arrays in place. All four mean and half-difference values are read
    /// into locals before either array is written; writing side A earlier would feed already-scaled
    /// values into side B. Nothing changes when the axial, bending and shear factors all equal 1.
    /// </summary>
    public static void ApplyToBendingState(double[] planeStressStateSideA, double[] planeStressStateSideB, IStressTypeKFactor stressTypeKFactor) 
    {
        // Apply the K-factors to the bending stress state

        // Check if any K-factors differ from 1
        if (IsNotIdentity(stressTypeKFactor.AxialStress) || IsNotIdentity(stressTypeKFactor.BendingStress) || IsNotIdentity(stressTypeKFactor.ShearStress))
        {
            // At least one K-factor differs from 1
            // Split the normal stresses in side A and side B to membrane and bending components
            double normal1 = (planeStressStateSideA[0] + planeStressStateSideB[0]) / 2.0;
            double normal2 = (planeStressStateSideA[1] + planeStressStateSideB[1]) / 2.0;
            // The half-difference is B minus A, so B ends up as mean plus bending and A as mean
            // minus bending. Example: A = 80 and B = 120 give mean 100 and bending 20. With axial
            // 1.1 and bending 1.5 these become 110 and 30, so A = 80 and B = 140.
            double bendingNormal1 = (planeStressStateSideB[0] - planeStressStateSideA[0]) / 2.0;
            double bendingNormal2 = (planeStressStateSideB[1] - planeStressStateSideA[1]) / 2.0;

            // Apply the resulting K-factors to the normal and shear membrane and bending stress state: A and B
            normal1 *= stressTypeKFactor.AxialStress.ResultingKFactor;
            normal2 *= stressTypeKFactor.AxialStress.ResultingKFactor;

            bendingNormal1 *= stressTypeKFactor.BendingStress.ResultingKFactor;
            bendingNormal2 *= stressTypeKFactor.BendingStress.ResultingKFactor;

            // Recombine the normal stress components
            planeStressStateSideA[0] = normal1 - bendingNormal1;
            planeStressStateSideA[1] = normal2 - bendingNormal2;

            planeStressStateSideB[0] = normal1 + bendingNormal1;
            planeStressStateSideB[1] = normal2 + bendingNormal2;

            // Apply the shear K-factor
            planeStressStateSideA[2] *= stressTypeKFactor.ShearStress.ResultingKFactor;
            planeStressStateSideB[2] *= stressTypeKFactor.ShearStress.ResultingKFactor;
        }
    }
    
    /// <summary>
    /// Dispatches on the category from IsLegalElementForSCF: membrane and solid go through Apply
    /// with the axial and shear factors, shells through ApplyToShell with all three. The same
    /// result object is returned after its Results list is replaced and its SCF fields are set to
    /// the factors used. SCFBending is written only on the shell path.
    /// </summary>
    public static IFiniteElementResult ApplyKFactorsToStresses(IFiniteElementResult result, IStressTypeKFactor stressTypeKFactor)
    {
        SesamFiniteElementType elementType = result.Rdpoints.Ieltyp;
        if (elementType.IsLegalElementForSCF() == ElementTypeForSCF.ElementTypeMembrane ||
            elementType.IsLegalElementForSCF() == ElementTypeForSCF.ElementTypeSolid)
        {
            var applied = StressTypeKFactorComputer.Apply(result.Results, stressTypeKFactor.AxialStress, stressTypeKFactor.ShearStress, elementType);
            result.Results = applied;
            result.SCFAxial = stressTypeKFactor.AxialStress.ResultingKFactor;
            result.SCFShear = stressTypeKFactor.ShearStress.ResultingKFactor;
            return result;
        }
        if (elementType.IsLegalElementForSCF() == ElementTypeForSCF.ElementTypeShell)
        {
            var applied = StressTypeKFactorComputer.ApplyToShell(result.Results, stressTypeKFactor.AxialStress, stressTypeKFactor.BendingStress,
                                                                stressTypeKFactor.ShearStress, elementType);
            result.Results = applied;
            result.SCFAxial = stressTypeKFactor.AxialStress.ResultingKFactor;
            result.SCFBending = stressTypeKFactor.BendingStress.ResultingKFactor;
            result.SCFShear = stressTypeKFactor.ShearStress.ResultingKFactor;
            return result;
        }
        // Reached only when the category is none of membrane, solid or shell.
        throw new ApplicationException($"StressTypeKFactorComputer.ApplyKFactorsToStresses -- Element type is not set correctly: {elementType}");
    }
    
    /// <summary>
    /// Returns a new list with one entry per input entry, in the same order. Membrane entries are
    /// handled as 3-component and solid entries as 6-component stress vectors. Any other category
    /// throws before anything is built.
    /// </summary>
    public static List<PairList<double>> Apply(List<PairList<double>> results, IKFactors axialKFactors, IKFactors shearKFactors, SesamFiniteElementType elementType)        // For membrane and solid
    {
        bool isMembrane;
        if (elementType.IsLegalElementForSCF() == ElementTypeForSCF.ElementTypeMembrane)
        {
            isMembrane = true;
        }
        else if (elementType.IsLegalElementForSCF() == ElementTypeForSCF.ElementTypeSolid)
        {
            isMembrane = false;
        }
        else
        {
            throw new ApplicationException("StressTypeKFactorComputer.Apply -- Illegal element type for membrane or solid SCF application, element type = " + elementType.ToString());
        }

        var newStressList = new List<PairList<double>>(results.Count);
        // When both factors are exactly 1, the input is copied rather than scaled, so the caller
        // gets arrays not shared with the input. The copy keeps every entry of each array, whereas
        // the scaled branch returns arrays of exactly 3 or 6 entries.
        if (IsNotIdentity(axialKFactors) || IsNotIdentity(shearKFactors))
        {
            // Apply stress factors
            double axialFactor = axialKFactors.ResultingKFactor;    // Membrane and solid
            double shearFactor = shearKFactors.ResultingKFactor;    // Membrane and solid
            foreach (PairList<double> resList in results)
            {
                newStressList.Add(ApplyStressFactors(axialFactor, shearFactor, resList, isMembrane));
            }
        }
        else
        {
            // No stress factors are applied
            newStressList.AddRange(CopyList(results));
        }

        return newStressList;
    }
   
    // For shell elements with upper and lowers stress layers
    public static List<PairList<double>> ApplyToShell(List<PairList<double>> results, IKFactors axialKFactors, IKFactors bendingKFactors, IKFactors shearKFactors, SesamFiniteElementType elementType)      
    {
        // Expects results ordered as all lower-layer points followed by all upper-layer points,
        // with point i of the lower half matching point i of the upper half. An odd count throws;
        // an empty list passes the even check and yields an empty list.
        if (elementType.IsLegalElementForSCF() == ElementTypeForSCF.ElementTypeShell)
        {
            if (results.Count % 2 == 0)
            {
                // The number of lower and upper result points must be equal
                var newStressList = new List<PairList<double>>(results.Count);

                if (IsNotIdentity(axialKFactors) || IsNotIdentity(bendingKFactors) || IsNotIdentity(shearKFactors))
                {
                    // ------------------------------------
                    // Apply stress factors
                    // Number of lower and upper result points is equal
                    int listLength = results.Count / 2;
                    var lowerStressList = new List<PairList<double>>(listLength);
                    var upperStressList = new List<PairList<double>>(listLength);
                     
                    for(int i = 0; i < listLength; i++)
                    {
                        // Process each lower and corresponding upper result point
                        PairList<double> lower = results[i];
                        // Pairing by offset: with 8 entries, listLength is 4, so lower entry 0
                        // pairs with entry 4, entry 1 with entry 5, and so on.
                        PairList<double> upper = results[i + listLength];

                        // Apply the stress factor to this lower and upper pair of result points
                        (PairList<double>, PairList<double>) newResPair = ApplyStressFactorsToShell(axialKFactors, bendingKFactors, shearKFactors, lower, upper, elementType);
                        PairList<double> newRes_Lower = newResPair.Item1;
                        PairList<double> newRes_Upper = newResPair.Item2;
                        lowerStressList.Add(newRes_Lower);
                        upperStressList.Add(newRes_Upper);
                    }

                    // Merge lower and upper stress list
                    newStressList.AddRange(lowerStressList);
                    // Appending all lower results before all upper results keeps the
                    // lower-then-upper layout, so positions in the returned list match the
                    // input's.
                    newStressList.AddRange(upperStressList);
                }
                else
                {
                    // No stress factors are applied
                    newStressList.AddRange(CopyList(results));
                }

                return newStressList;
            }
            else
            {
                throw new ApplicationException("StressTypeKFactorComputer.ApplyToShell - The number of result points is not equal in lower/upper result point layers and stress concentration factors cannot be applied " +
                                              "-- Element type = " + elementType.ToString() + ", Number of result points: " + results.Count.ToString(CultureInfo.InvariantCulture));
            }
        }
        else
        {
            throw new ApplicationException("StressTypeKFactorComputer.ApplyToShell -- Illegal element type for shell SCF application, element type = " + elementType.ToString());
        }
    }

    /// <summary>
    /// Builds a new PairList for each entry from copied arrays, so later changes to the returned
    /// arrays do not reach the input. ListB is copied only when IsListBSet; otherwise the copy is
    /// built from ListA alone.
    /// </summary>
    static List<PairList<double>> CopyList(List<PairList<double>> results)
    {
        var newStressList = new List<PairList<double>>(results.Count);
        foreach (PairList<double> resList in results)        // Note: A single result pair is provided in the even "resList"
        {
            var listA = new List<double>(resList.ListA).ToArray();
            if (resList.IsListBSet)
            {
                var listB = new List<double>(resList.ListB).ToArray();
                newStressList.Add(new PairList<double>(listA, listB));
            }
            else
            {
                newStressList.Add(new PairList<double>(listA));
            }
        }
        return newStressList;
    }

    /// <summary>
    /// Is2DElementThickShell chooses the layout: thick shells carry five components per point and
    /// go through ApplyStressFactorsToThickShells, other shells three and go through
    /// ApplyStressFactorsToThinShells. Real parts (ListA) and, when present, imaginary parts
    /// (ListB) are scaled separately with the same factors. Only the lower point's IsListBSet
    /// decides whether ListB is processed; the upper point's ListB is then read as well.
    /// </summary>
    static (PairList<double>, PairList<double>) ApplyStressFactorsToShell(IKFactors axialKFactor, IKFactors bendingKFactor, IKFactors shearKFactor, PairList<double> lower, PairList<double> upper, SesamFiniteElementType elementType)
    {
        if (elementType.Is2DElementThickShell())
        {
            // T2D2, CTSQ6 stress list SX,SY,TXY,RQX,RQY
            var listReLower_RePair = ApplyStressFactorsToThickShells(axialKFactor.ResultingKFactor, bendingKFactor.ResultingKFactor, shearKFactor.ResultingKFactor, lower.ListA, upper.ListA);
            if (lower.IsListBSet)
            {
                var listImLower_ImPair = ApplyStressFactorsToThickShells(axialKFactor.ResultingKFactor, bendingKFactor.ResultingKFactor, shearKFactor.ResultingKFactor, lower.ListB, upper.ListB);

                var newLowerList = new PairList<double>(listReLower_RePair.Item1, listImLower_ImPair.Item1);
                var newUpperList = new PairList<double>(listReLower_RePair.Item2, listImLower_ImPair.Item2);

                return (newLowerList, newUpperList);
            }

            // Without a ListB, the returned pairs hold only the scaled real parts.
            var newLowerReList = new PairList<double>(listReLower_RePair.Item1);
            var newUpperReList = new PairList<double>(listReLower_RePair.Item2);
            return (newLowerReList, newUpperReList);
        }
        else
        {
            // Thin shell stress list SX,SY,TXY
            var listReLower_RePair = ApplyStressFactorsToThinShells(axialKFactor.ResultingKFactor, bendingKFactor.ResultingKFactor, shearKFactor.ResultingKFactor, lower.ListA, upper.ListA);
            if (lower.IsListBSet)
            {
                var listImLower_ImPair = ApplyStressFactorsToThinShells(axialKFactor.ResultingKFactor, bendingKFactor.ResultingKFactor, shearKFactor.ResultingKFactor, lower.ListB, upper.ListB);

                var newLowerList = new PairList<double>(listReLower_RePair.Item1, listImLower_ImPair.Item1);
                var newUpperList = new PairList<double>(listReLower_RePair.Item2, listImLower_ImPair.Item2);

                return (newLowerList, newUpperList);
            }

            var newLowerReList = new PairList<double>(listReLower_RePair.Item1);
            var newUpperReList = new PairList<double>(listReLower_RePair.Item2);
            return (newLowerReList, newUpperReList);
        }
    }

    /// <summary>
    /// Scales a matching lower/upper pair whose first three entries are normal, normal and shear.
    /// For each normal component, the mean of lower and upper is scaled by the axial factor and the
    /// half-difference (upper minus lower) by the bending factor. The lower face then becomes mean
    /// minus bending and the upper face mean plus bending. Returned arrays keep the input lengths,
    /// but only indices 0 to 2 are filled and higher indices stay 0. An array shorter than 3 on
    /// either side throws.
    /// </summary>
    static (double[], double[]) ApplyStressFactorsToThinShells(double axialKFactor, double bendingKFactor, double shearKFactor, double[] lowerList, double[] upperList)
    {
        if (lowerList.Length >= 3 && upperList.Length >= 3)
        {
            double[] newLower = new double[lowerList.Length];
            double[] newUpper = new double[upperList.Length];

            for (int i = 0; i < 2; i++)     // Normal stresses
            {
                // Example: lower 80 and upper 120 with axial 1.0 and bending 2.0 give mean 100 and
                // bending 40, so lower becomes 60 and upper 140.
                double normalStress = (lowerList[i] + upperList[i]) * 0.5 * axialKFactor;
                double bendingStress = (upperList[i] - lowerList[i]) * 0.5 * bendingKFactor;
                newLower[i] = normalStress - bendingStress;
                newUpper[i] = normalStress + bendingStress;
            }

            // Shear is scaled on each face directly, without the mean/difference split used for
            // the normals.
            newLower[2] = lowerList[2] * shearKFactor;      // Shear stress in-plane is the same  in/out of plane
            newUpper[2] = upperList[2] * shearKFactor;      // Shear stress in-plane is the same  in/out of plane

            return (newLower, newUpper);
        }
        else
        {
            throw new ApplicationException("StressTypeKFactorComputer.ApplyStressTypeKFactor.ApplyStressFactorsToThinShells -- Stress arrays of illegal length (shorter than 3), " +
                                          "lower array length = " + lowerList.Length.ToString(CultureInfo.InvariantCulture) + ", upper array length" + upperList.Length.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Requires at least five entries per side. Indices 0 to 2 come from
    /// ApplyStressFactorsToThinShells, and indices 3 and 4 are scaled by the shear factor on each
    /// face directly. Entries beyond index 4 stay 0 in the returned arrays. Because this length
    /// check comes first, the thin-shell check for three entries always passes when reached.
    /// </summary>
    static (double[], double[]) ApplyStressFactorsToThickShells(double axialKFactor, double bendingKFactor, double shearKFactor, double[] lowerList, double[] upperList)
    {
        if (lowerList.Length >= 5 && upperList.Length >= 5)
        {
            double[] newLower = new double[lowerList.Length];
            double[] newUpper = new double[upperList.Length];

            (double[] reLower, double[] reUpper) = ApplyStressFactorsToThinShells(axialKFactor, bendingKFactor, shearKFactor, lowerList, upperList);

            newLower[0] = reLower[0];
            newLower[1] = reLower[1];
            newLower[2] = reLower[2];
            // Both transverse components use the shear factor, not the bending factor.
            newLower[3] = lowerList[3] * shearKFactor;
            newLower[4] = lowerList[4] * shearKFactor;

            newUpper[0] = reUpper[0];
            newUpper[1] = reUpper[1];
            newUpper[2] = reUpper[2];
            newUpper[3] = upperList[3] * shearKFactor;
            newUpper[4] = upperList[4] * shearKFactor;

            return (newLower, newUpper);
        }
        else
        {
            throw new ApplicationException("StressTypeKFactorComputer.ApplyStressTypeKFactor.ApplyStressFactorsToThickShells -- Stress arrays of illegal length (shorter than 5), " +
                                          "lower array length = " + lowerList.Length.ToString(CultureInfo.InvariantCulture) + ", upper array length" + upperList.Length.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Scales one membrane or solid result point: normal components by the axial factor, shear
    /// components by the shear factor. The returned arrays hold exactly 3 (membrane) or 6 (solid)
    /// entries, so any further input entries are dropped. ListB is length-checked and scaled only
    /// when IsListBSet; a ListA or ListB that is too short throws ApplicationException.
    /// </summary>
    static PairList<double> ApplyStressFactors(double axialKFactor, double shearKFactor, PairList<double> resList, bool isMembrane)
    {
        if (isMembrane)
        {
            // T3, CQ8, T6 stress list SX,SY,TXY
            if (resList.ListA.Length >= 3)
            {
                if (resList.IsListBSet)
                {
                    if (resList.ListB.Length >= 3)
                    {
                        double[] reList = new double[3];
                        double[] imList = new double[3];

                        // SX,SY
                        reList[0] = resList.ListA[0] * axialKFactor;
                        // Example: membrane ListA {100, 50, 20} with axial 1.2 and shear 1.5 gives
                        // {120, 60, 30}.
                        reList[1] = resList.ListA[1] * axialKFactor;
                        imList[0] = resList.ListB[0] * axialKFactor;
                        imList[1] = resList.ListB[1] * axialKFactor;

                        // TXY
                        reList[2] = resList.ListA[2] * shearKFactor;
                        imList[2] = resList.ListB[2] * shearKFactor;
                        return new PairList<double>(reList, imList);
                    }
                    else
                    {
                        throw new ApplicationException("StressTypeKFactorComputer.ApplyStressFactors -- Stress arrays of illegal length (shorter than 3), " +
                                                      "imag stress array length = " + resList.ListB.Length.ToString(CultureInfo.InvariantCulture));
                    }
                }
                else  // Single result pair
                {
                    double[] reList = new double[3];

                    // SX,SY
                    reList[0] = resList.ListA[0] * axialKFactor;
                    reList[1] = resList.ListA[1] * axialKFactor;

                    // TXY
                    reList[2] = resList.ListA[2] * shearKFactor;
                    return new PairList<double>(reList);
                }
            }
            else
            {
                throw new ApplicationException("StressTypeKFactorComputer.ApplyStressFactors -- Stress arrays of illegal length (shorter than 3), " +
                                              "real stress array length = " + resList.ListA.Length.ToString(CultureInfo.InvariantCulture));
            }
        }
        else
        {
            // C6D15, CTRG8, TE12L, TE12 stress list SX,SY,SZ,TXY,TYZ,TZX
            if (resList.ListA.Length >= 6)
            {
                if (resList.IsListBSet)
                {
                    if (resList.ListB.Length >= 6)
                    {
                        double[] reList = new double[6];
                        double[] imList = new double[6];

                        // SX,SY,SZ
                        reList[0] = resList.ListA[0] * axialKFactor;
                        // Example: solid {10, 20, 30, 4, 5, 6} with axial 2 and shear 3 gives {20,
                        // 40, 60, 12, 15, 18}.
                        reList[1] = resList.ListA[1] * axialKFactor;
                        reList[2] = resList.ListA[2] * axialKFactor;
                        imList[0] = resList.ListB[0] * axialKFactor;
                        imList[1] = resList.ListB[1] * axialKFactor;
                        imList[2] = resList.ListB[2] * axialKFactor;
                
                        // TXY,TYZ,TZX
                        reList[3] = resList.ListA[3] * shearKFactor;
                        reList[4] = resList.ListA[4] * shearKFactor;
                        reList[5] = resList.ListA[5] * shearKFactor;
                        imList[3] = resList.ListB[3] * shearKFactor;
                        imList[4] = resList.ListB[4] * shearKFactor;
                        imList[5] = resList.ListB[5] * shearKFactor;
                        return new PairList<double>(reList, imList);
                    }
                    else
                    {
                        throw new ApplicationException("StressTypeKFactorComputer.ApplyStressFactors -- Stress arrays of illegal length (shorter than 6), " +
                                                      "imag stress array length = " + resList.ListB.Length.ToString(CultureInfo.InvariantCulture));
                    }
                }
                else  // Single result set
                {
                    double[] reList = new double[6];

                    // SX,SY,SZ
                    reList[0] = resList.ListA[0] * axialKFactor;
                    reList[1] = resList.ListA[1] * axialKFactor;
                    reList[2] = resList.ListA[2] * axialKFactor;

                    // TXY,TYZ,TZX
                    reList[3] = resList.ListA[3] * shearKFactor;
                    reList[4] = resList.ListA[4] * shearKFactor;
                    reList[5] = resList.ListA[5] * shearKFactor;

                    return new PairList<double>(reList);
                }
            }
            else
            {
                throw new ApplicationException("StressTypeKFactorComputer.ApplyStressFactors -- Stress arrays of illegal length (shorter than 6), " +
                                               "real stress array length = " + resList.ListA.Length.ToString(CultureInfo.InvariantCulture));
            }
        }
    }

    /// <summary>
    /// Returns true when ResultingKFactor is anything other than exactly 1.0. No tolerance is used,
    /// so 1.0000001 counts as a factor to apply. A NaN factor fails both comparisons and is treated
    /// as identity.
    /// </summary>
    static bool IsNotIdentity(IKFactors stressKFactor)
    {
        double fatigueKFactor = stressKFactor.ResultingKFactor;
        if (fatigueKFactor > 1.0 || fatigueKFactor < 1.0)
        {
            return true;      // K-Factor is not identical to 1
        }
        return false;
    }
}
