using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;


namespace MELVENIX.Sesam.Sif.CapacityModel;


/// <summary>
/// This class computes the principal stresses and direction vectors
/// for a given stress state. It handles both 2D and 3D stress states.
/// </summary>
/// <remarks>
/// This implementation is based on what was done in C++ for the Nauticus
/// Fatigue application, Fatigue.DtaRw.cpp. The computations for the 2D
/// cases have been updated with a computersolution that is closer
/// to the maximum accuracies of the 64 bit doubles. Also, this is done
/// for the eigenvalue method for the 3D cases. Also, the possibility
/// not to sort the principal stresses has also been added (as the default behaviour).
/// </remarks>
public class PrincipalStressComputerAnalytic : IPrincipalStressComputer
{
    /// <summary>
    /// Temporary storage and global variables.
    /// </summary>
    private readonly double[] _principalStresses;
    /// <summary>
    /// Holds three direction vectors back to back, 3D vector k at indices 3k to 3k+2; the 2D paths
    /// use only the first four entries.
    /// </summary>
    private readonly double[] _directionVectors;
    /// <summary>
    /// Scratch of 6 doubles, reused for the stress invariants and then for the direction vector
    /// entries, so an instance is not reentrant.
    /// </summary>
    private readonly double[] _entries;
    private readonly double[] _coefficientMatrix;
    private readonly bool _useAlgebraicOrder;
    private readonly bool _useNickallsMethod;

    /// <summary>
    /// Fixed at compile time, so the cubic solver in PrincipalStressComputerAnalyticTrials is the
    /// one always used and the invariant-based overload is only reached by direct static calls.
    /// </summary>
    public const bool UseNickallsMethod = true;

        /// <summary>
    /// Default constructor.
    /// </summary>
    public PrincipalStressComputerAnalytic(bool useAlgebraicOrder)
    {
        _principalStresses = new double[3];
        _directionVectors = new double[9];
        _entries = new double[6];
        _coefficientMatrix = new double[6];
        _useAlgebraicOrder = useAlgebraicOrder;
        _useNickallsMethod = UseNickallsMethod;
    }


    /// <summary>
    /// This function will compute both the principal stresses and
    /// the direction vectors for the input stress state.
    /// </summary>
    public void ComputePrincipalStresses(
        double[] stressArray, 
        List<FiniteElementResultDescription> stressArrayComponents)
    {

        // Decides how many stress coefficients are read from stressArray: 3 for plane stress, 5
        // for axisymmetric and 6 for general 3D.
        CoreDefinitions.StressState stressState = PrincipalStressComputerHelper.VerifyTheComponents(
            stressArrayComponents);

        switch (stressState)
        {
            case CoreDefinitions.StressState.PlaneStress:
                ComputePrincipalStresses2D(stressArray, _principalStresses, _useAlgebraicOrder);

                // The vector routine must match the ordering choice, because the tan-2-theta
                // variant does not depend on which principal stress comes first.
                if (_useAlgebraicOrder)
                {
                    ComputeDirectionVectors2D(stressArray, _principalStresses, _directionVectors);
                }
                else
                {
                    ComputeDirectionVectors2DTan2Theta(stressArray, _principalStresses, _directionVectors);
                }

                // Copies the scratch arrays into new lists, so the returned lists stay valid after
                // the next call reuses the buffers.
                SetResults2D();
                break;

            case CoreDefinitions.StressState.Stress3DGeneral:
            {
                if (_useNickallsMethod)
                {
                    PrincipalStressComputerAnalyticTrials.ComputePrincipalStressesNickalls(
                        stressArray, _principalStresses, _entries, _useAlgebraicOrder, 
                        6);
                }
                else
                {
                    ComputePrincipalStresses(stressArray, _principalStresses, _entries, 
                    _useAlgebraicOrder, 6);
                }

                // Must run after the principal stresses are known, because the vectors are solved
                // for the first two eigenvalues and the third is taken as their cross product.
                ComputeDirectionVectors(
                    stressArray, _principalStresses, _directionVectors, _coefficientMatrix, 
                    _entries, 6);
                SetResults();
            }
            break;

            case CoreDefinitions.StressState.HarmonicAxiSymStress:
            {
                if (_useNickallsMethod)
                {
                    PrincipalStressComputerAnalyticTrials.ComputePrincipalStressesNickalls(
                        stressArray, _principalStresses, _entries, _useAlgebraicOrder,
                        5);
                }
                else
                {
                    ComputePrincipalStresses(stressArray, _principalStresses, _entries,
                    _useAlgebraicOrder, 5);
                }

                ComputeDirectionVectors(
                    stressArray, _principalStresses, _directionVectors, _coefficientMatrix,
                    _entries, 5);
                SetResults();
            }
            break;

            default:
                throw new ApplicationException(
                    "PrincipalStressComputer.ComputePrincipalStresses - Unknown stress state: " 
                    + stressState.ToString());
        }

        return;

    } // ComputePrincipalStresses


    /// <summary>
    /// Computes the principal stresses without the direction vectors.
    /// </summary>
    public void ComputePrincipalStresses(
        double[] stressArray, 
        List<FiniteElementResultDescription> stressArrayComponents,
        double[] principalStresses)
    {

        CoreDefinitions.StressState stressState = PrincipalStressComputerHelper.VerifyTheComponents(
            stressArrayComponents);

        switch (stressState)
        {
            case CoreDefinitions.StressState.PlaneStress:
                ComputePrincipalStresses2D(stressArray, principalStresses, _useAlgebraicOrder);
                // Only this overload and the direction vector overload set the count explicitly;
                // the PrincipalStresses and DirectionVectors properties are left unchanged here.
                NumberOfPrincipalStresses = 2;
                break;

            case CoreDefinitions.StressState.Stress3DGeneral:
              {
                if (_useNickallsMethod)
                {
                    PrincipalStressComputerAnalyticTrials.ComputePrincipalStressesNickalls(
                        stressArray, principalStresses, _entries, _useAlgebraicOrder,
                        6);
                }
                else
                {
                    ComputePrincipalStresses(stressArray, principalStresses, _entries,
                    _useAlgebraicOrder, 6);
                }

                NumberOfPrincipalStresses = 3;
              }
              break;

            case CoreDefinitions.StressState.HarmonicAxiSymStress:
              {
                if (_useNickallsMethod)
                {
                    PrincipalStressComputerAnalyticTrials.ComputePrincipalStressesNickalls(
                        stressArray, principalStresses, _entries, _useAlgebraicOrder,
                        5);
                }
                else
                {
                    ComputePrincipalStresses(stressArray, principalStresses, _entries,
                    _useAlgebraicOrder, 5);
                }

                NumberOfPrincipalStresses = 3;
              }
              break;

            default:
                throw new ApplicationException(
                    "PrincipalStressComputer.ComputePrincipalStresses - Unknown stress state: "
                    + stressState.ToString());
        }

        return;

    } // ComputePrincipalStresses


    /// <summary>
    /// Computes the principal stresses and direction vectors where the direction
    /// vectors has to have a special form. The form depends on the fatigue method.
    /// </summary>
    public void ComputePrincipalStressesAndDirectionVectors(
        double[] stressArray,
        List<FiniteElementResultDescription> stressArrayComponents,
        double[] principalStresses,
        double[] directionVectors,
        CoreDefinitions.SesamFatigueCheckPointElementMethod sesamFatigueCheckPointElementMethod)
    {

        CoreDefinitions.StressState stressState = PrincipalStressComputerHelper.VerifyTheComponents(
            stressArrayComponents);

        switch (stressState)
        {
            case CoreDefinitions.StressState.PlaneStress:
                ComputePrincipalStresses2D(stressArray, principalStresses, _useAlgebraicOrder);

                if (_useAlgebraicOrder)
                {
                    ComputeDirectionVectors2D(stressArray, principalStresses, directionVectors);
                }
                else
                {
                    ComputeDirectionVectors2DTan2Theta(stressArray, principalStresses, directionVectors);
                }

                NumberOfPrincipalStresses = 2;
                break;

            case CoreDefinitions.StressState.Stress3DGeneral:
            {
                if (_useNickallsMethod)
                {
                    PrincipalStressComputerAnalyticTrials.ComputePrincipalStressesNickalls(
                        stressArray, principalStresses, _entries, _useAlgebraicOrder,
                        6);
                }
                else
                {
                    ComputePrincipalStresses(stressArray, principalStresses, _entries,
                    _useAlgebraicOrder, 6);
                }

                ComputeDirectionVectors(
                    stressArray, principalStresses, 
                    directionVectors, _coefficientMatrix, 
                        _entries, 6);
                NumberOfPrincipalStresses = 3;
            }
            break;

            case CoreDefinitions.StressState.HarmonicAxiSymStress:
            {
                if (_useNickallsMethod)
                {
                    PrincipalStressComputerAnalyticTrials.ComputePrincipalStressesNickalls(
                        stressArray, principalStresses, _entries, _useAlgebraicOrder,
                        5);
                }
                else
                {
                    ComputePrincipalStresses(stressArray, principalStresses, _entries,
                    _useAlgebraicOrder, 5);
                }

                ComputeDirectionVectors(
                    stressArray, principalStresses, 
                    directionVectors, _coefficientMatrix, 
                    _entries, 5);
                NumberOfPrincipalStresses = 3;
            }
            break;

            default:
                throw new ApplicationException(
                    "PrincipalStressComputer.ComputePrincipalStressesAndDirectionVectors - Unknown stress state: " 
                    + stressState.ToString());
        }

        return;

    } // ComputePrincipalStressesAndDirectionVectors


    /// <summary>
    /// The number of principal stresses.
    /// </summary>
    public int NumberOfPrincipalStresses { get; private set; }


    /// <summary>
    /// The principal stresses. The sorted order or the original order is not known. 
    /// </summary>
    public List<double> PrincipalStresses { get; private set; }


    /// <summary>
    /// The direction vectors. One for each principal stress.
    /// The order of the principal stresses is not known. 
    /// </summary>
    public List<double[]> DirectionVectors { get; private set; }


    /// <summary>
    /// This function computes the three principal stresses with no
    /// decent sorting being done by default. Note that this function
    /// only uses stress states consisting of 6 stress coefficients. 
    /// </summary>
    /// <remarks>
    /// Original: fatc::ComputePrincipalStresses(fatno n,fatn* ce,fatn* eig)
    /// Because of the form of how the stress invariants are computed, this
    /// function is very sensible to unavoidable numerical uncertainities.
    /// See the example in the unit test MecCompTest where this effect effects
    /// the sorting of the computed eigenvalues.
    /// </remarks>
    public static void ComputePrincipalStresses(
        IReadOnlyList<double> stressState, double[] principalStresses, 
        double[] stressInvariants, bool useAlgebraicOrder, int numberOfStressCoefficients = 6)
    {
        // Do the work on a scaled stress state which is safely non-zero.

        double stressStateMax = 0.0;
        double strMaxInv = 1.0;

        for (int i = 0; i < numberOfStressCoefficients; i++)
        {
            stressStateMax = Math.Max(stressStateMax, Math.Abs(stressState[i]));
        }

        // An all-zero state keeps the scale at 1, so a zero stress gives three zero principal
        // stresses instead of a division by zero.
        if (stressStateMax < 1.0e-30)
        {
            stressStateMax = 1.0;
        }
        else
        {
            strMaxInv = 1.0 / stressStateMax;
        }

        ComputeStressInvariants(strMaxInv, stressState, numberOfStressCoefficients, stressInvariants, 1.0e-8);

        // The invariants are negated into the coefficients of the monic cubic x^3 + i1 x^2 + i2 x
        // + i3 = 0.
        double i1 = -stressInvariants[0];
        double i2 = stressInvariants[1];
        double i3 = -stressInvariants[2];

        // q and r are the standard reduced-cubic terms; three real roots need q <= 0, which holds
        // for a symmetric stress tensor up to rounding.
        double q = (-Math.Pow(i1, 2.0) * (1.0 / 3.0) + i2) * (1.0 / 3.0);
        double r = (2.0 / 27.0 * Math.Pow(i1, 3.0) - i1 * i2 * (1.0 / 3.0) + i3) / 2.0;
        double a = -Math.Pow(q, 3);
        double alfa;

        // When q^3 is about zero all three roots coincide, and any angle gives the same result; 30
        // degrees is used as a fixed value.
        if (a < 1.0e-30)
        {
            alfa = 30.0 * Math.PI / 180.0;
        }
        else
        {
            // The ratio is clamped to [-1, 1] because rounding can push it slightly outside, and
            // Acos would then return NaN.
            alfa = Math.Acos(Math.Max(Math.Min(-r / Math.Sqrt(a), 1.0), -1.0)) * (1.0 / 3.0);
        }

        double temp;

        if (-q < 1.0e-30)
        {
            temp = 0.0;
        }
        else
        {
            temp = Math.Sqrt(-q);
        }

        double sigMaxD = 2.0 * temp * Math.Cos(alfa);
        // The angle offsets of plus and minus 60 degrees produce the middle and smallest roots
        // from the same alfa.
        double sigInt = -2.0 * temp * Math.Cos(alfa + Math.PI / 3.0);
        double sigMinD = -2.0 * temp * Math.Cos(alfa - Math.PI / 3.0);

        principalStresses[0] = sigMaxD - i1 * (1.0 / 3.0);
        principalStresses[1] = sigInt  - i1 * (1.0 / 3.0);
        principalStresses[2] = sigMinD - i1 * (1.0 / 3.0);

        // Swaps only the first and last entries; the middle root is already the middle value by
        // construction, so after the swap the order is ascending.
        if (useAlgebraicOrder)
        {
            // Perform a decent sorting of the principal stresses unless 
            // the three are equal.
            if (principalStresses[0] > principalStresses[2])
            {
                (principalStresses[0], principalStresses[2]) =
                    (principalStresses[2], principalStresses[0]);
            }
        }

        // Scale back the principal stresses to the original scale.

        principalStresses[0] *= stressStateMax;
        principalStresses[1] *= stressStateMax;
        principalStresses[2] *= stressStateMax;

    } // ComputePrincipalStresses


    /// <summary>
    /// This function computes the two principal stresses and the principal
    /// direction angle for the input stress state. The principal directions
    /// are not included.
    /// </summary>
    /// <param name="stressState">
    /// The input stress state. Not scaled because the wanted 2D principal stresses is 
    /// fully scalable.</param>
    public static double[] ComputePrincipalStresses2D(
        IReadOnlyList<double> stressState, bool useAlgebraicOrder)
    {
        double[] principalStressesAndAngle = new double[3];
        ComputePrincipalStresses2D(stressState, principalStressesAndAngle, useAlgebraicOrder);
        return principalStressesAndAngle;

    } // ComputePrincipalStresses2D


    /// <summary>
    /// This function computes the two principal stresses and the principal
    /// direction angle for the input stress state. The principal directions
    /// are not included.
    /// </summary> 
    public static void ComputePrincipalStresses2D(
        IReadOnlyList<double> stressState, double[] principalStressesAndAngle,
        bool useAlgebraicOrder)
    {
        // Note that we perform a scaling in order to minimise the numerical
        // rounding errors for small stress values. -.-.-.-.-.-.-.-.-.-.-.-.-

        double maxStress = Math.Max(Math.Abs(stressState[0]), Math.Max(
            Math.Abs(stressState[1]), Math.Abs(stressState[2])));

        double maxStressInv = 1.0;

        if (maxStress > 0.0)
        {
            // The two variables swap roles here: maxStressInv ends as the maximum and maxStress as
            // its reciprocal. Example: for a maximum of 200, stresses are multiplied by 0.005 and
            // the results by 200.
            maxStressInv = maxStress;
            maxStress = 1.0 / maxStress;
        }
        else
        {
            maxStress = 1.0;
        }

        var stress = new double[3];
        stress[0] = stressState[0] * maxStress;
        stress[1] = stressState[1] * maxStress;
        stress[2] = stressState[2] * maxStress;

        // Compute each stress independently. -.-.-.-.-.-.-.-.-.-.-.-.-.-.-

        double sigmam = (stress[0] + stress[1]) / 2.0;
        // tau is the radius of Mohr's circle, so sigma1 >= sigma2 before any swap. Example: (100,
        // 0, 0) gives sigmam 50 and tau 50, so the roots are 100 and 0.
        double tau    = Math.Sqrt((Math.Pow(stress[0] - stress[1], 2.0) + 
            4.0 * Math.Pow(stress[2], 2.0))) / 2.0;

        double sigma1 = sigmam + tau;
        double sigma2 = sigmam - tau;

        // With algebraic order the smaller value comes first, which reverses the natural result of
        // sigmam plus or minus tau.
        if (useAlgebraicOrder && sigma1 > sigma2)
        {
            double dummy = sigma2;
            sigma2 = sigma1;
            sigma1 = dummy;
        }

        double phi;

        // A shear below 1e-8 of the largest component counts as zero, giving angle 0; the
        // threshold applies to the scaled value.
        if (Math.Abs(stress[2]) <= 1.0e-8)
        {
            phi = 0.0;
        }
        else
        {
            // phi is tan(2 theta), not the angle itself; equal normal stresses give a zero
            // divisor, and any non-finite result is reported as positive infinity.
            phi = 2.0 * stress[2] / (stress[0] - stress[1]);

            if (!double.IsFinite(phi))
            {
                phi = double.PositiveInfinity;
            }
        }

        // Scale back to the original stress state scales. -.-.-.-.-.-.-.-.-.-

        principalStressesAndAngle[0] = sigma1 * maxStressInv;
        principalStressesAndAngle[1] = sigma2 * maxStressInv;
        principalStressesAndAngle[2] = phi;

    } // ComputePrincipalStresses2D



    /// <summary>
    /// This function computes the principal directions corresponding
    /// to the input stress state and the specified pricipal stresses. 
    /// </summary>    
    /// <param name="stressState">The original stress state.</param>
    /// <param name="principalStresses">The principal stresses corresponding
    /// to the three direction vectors of the returned matrix.</param>
    /// <param name="directionVectors">The directions where each principal direction vector
    /// is along the input dimension and in order (vector0, vector1, vector2).</param>
    /// <param name="coefficientMatrix">Temporary storage of 6 doubles.</param>
    /// <param name="entries">Temporary storage of 6 doubles.</param>
    /// <remarks>
    /// Original fatc::ComputeDirectionVectors(fatno n,fatn* ce,fatn* eig,fatn* vec,fatn* temp,int* undeff)        
    /// </remarks>
    public static void ComputeDirectionVectors(
        IReadOnlyList<double> stressState, IReadOnlyList<double> principalStresses,
        double[] directionVectors, double[] coefficientMatrix, double[] entries,
        int numberOfStressCoefficients = 6)
    {
        // Do the work on a scaled stress state which is safely non-zero.

        double maxStress = Math.Max(Math.Abs(principalStresses[0]),
            Math.Abs(principalStresses[2]));

        // Keeps the largest absolute principal stress before the components are folded in; it is
        // the reference for the shear test below.
        double max3DStressComponent = maxStress;

        bool defaultStress = false;

        foreach (double stressCoefficient in stressState)
        {
            maxStress = Math.Max(maxStress, Math.Abs(stressCoefficient));
        }

        // A state whose largest value is at most 1e-8 is treated as zero and gets the identity
        // axes.
        if (maxStress <= 1.0e-8)
        {
            maxStress = 1.0;
            defaultStress = true;
        }
        else
        {
            maxStress = 1.0 / maxStress;
        }

        // Take note of a possible'pure' shear stress state. This is done
        // because the below computations may have problems to decent accuracies.

        int s3L = 3;

        // The shear components start at index 3 in 3D and at index 2 for the 5-coefficient
        // axisymmetric layout.
        if (numberOfStressCoefficients == 5)
        {
            s3L = 2;
        }

        if (!defaultStress)
        {
            double max3DComponents = 0.0;

            for (int i = s3L; i < numberOfStressCoefficients; i++)
            {
                max3DComponents = Math.Max(max3DComponents, Math.Abs(stressState[i]));
            }

            // If all shear terms are negligible against the principal stresses, the coordinate
            // axes are already principal, and the identity is returned to avoid dividing by
            // near-zero determinants.
            if (max3DComponents <= 1.0e-8 * max3DStressComponent)
            {
                defaultStress = true;
            }
        }

        if (defaultStress)
        {
            directionVectors[0] = directionVectors[4] = directionVectors[8] = 1.0;
            directionVectors[1] = directionVectors[2] = directionVectors[3] = 0.0;
            directionVectors[5] = directionVectors[6] = directionVectors[7] = 0.0;
            return;
        }

        // The eigenvalues below are multiplied by the same factor, so the matrix and lambda stay
        // on one scale.
        InitializeTheCoefficientMatrix(stressState, coefficientMatrix, maxStress, numberOfStressCoefficients);

        // The computation of the first principal direction vector.

        double lambda = principalStresses[0] * maxStress;        
        var determinants = ComputeTheDeterminants(lambda, coefficientMatrix);
        (int, double) matrix = ChooseMatrix(determinants);
        // matrix.Item2 is the chosen determinant and becomes the divisor in
        // ComputeDirectionVector; ChooseMatrix throws if all three are zero.
        GetEntries(matrix.Item1, coefficientMatrix, lambda, entries);
        ComputeDirectionVector(matrix, entries, directionVectors);

        // The computation of the second principal direction vector.

        lambda = principalStresses[1] * maxStress;
        determinants = ComputeTheDeterminants(lambda, coefficientMatrix);
        matrix = ChooseMatrix(determinants);
        GetEntries(matrix.Item1, coefficientMatrix, lambda, entries);
        // Offset 3 writes the second vector into slots 3 to 5.
        ComputeDirectionVector(matrix, entries, directionVectors, 3);

        // The third direction vector.

        MatVecOps.CrossProduct(0, 3, 6, directionVectors);

    } // ComputeDirectionVectors


    /// <summary>
    /// This function computes the direction vectors for the input stress state and
    /// the corresponding principal stress values. The principal directions are along 
    /// the sesample space dimensions. The functions returns the principal stress
    /// direction vectors directions.
    /// </summary>    
    /// <param name="stressState">The stress state associated based on a (0, 1) coordinate system.</param>
    /// <param name="principalStressesAndAngle">The first  value is the largest principal stress eigenvalue and
    /// the second the smallest principal stress eigenvalue. The third values is the principal angle. 
    /// </param>
    /// <returns> The corresponding direction vectors are returned as a linear array. 
    /// The vectors are returned as (vID0, vID1, vID0, vID1) where ID0 = 0 (minimum 
    /// principal stress eigenvalue direction) and ID1 = 1 (maximum
    /// principal stress eigenvalue direction).
    /// </returns>
    /// <remarks>
    /// Original fatc::ComputeDirectionVectors2D(fatno n,fatn* ce,fatn* eig,fatn* vec) in Fatigue.DtaRw.cpp,
    /// modified to match he changes in the NauticusFatigue C++ code that has been done for autumn 2021.
    /// </remarks>
    public static double[] ComputeDirectionVectors2D(
        IReadOnlyList<double> stressState, IReadOnlyList<double> principalStressesAndAngle,
        bool useAlgebraicOrder)
    {
        double[] retVal = new double[4];

        if (useAlgebraicOrder)
        {
            ComputeDirectionVectors2D(stressState, principalStressesAndAngle, retVal);
        }
        else
        {
            ComputeDirectionVectors2DTan2Theta(stressState, principalStressesAndAngle, retVal);
        }
        
        return retVal;

    } // ComputeDirectionVectors2D
       


    /// <summary>
    /// This function computes the direction vectors for the input stress state and
    /// the corresponding principal stress values. The principal directions are along 
    /// the sesample space dimensions. The functions returns the principal stress
    /// direction vectors directions.
    /// </summary>    
    /// <param name="stressState">The stress state associated based on a (0, 1) coordinate system.</param>
    /// <param name="principalStressesAndAngle">The first  value is the largest principal stress eigenvalue and
    /// the second the smallest principal stress eigenvalue. The third values is the principal angle. 
    /// </param>
    /// <remarks>
    /// Original fatc::ComputeDirectionVectors2D(fatno n,fatn* ce,fatn* eig,fatn* vec) in Fatigue.DtaRw.cpp,
    /// modified to match he changes in the NauticusFatigue C++ code that has been done for autumn 2021.
    /// </remarks>
    public static void ComputeDirectionVectors2D(
        IReadOnlyList<double> stressState, IReadOnlyList<double> principalStressesAndAngle,
        double[] directionVectors)
    {
        (double scaleFactor, bool defaultStress) = ComputeScaleFactor2D(
            stressState, principalStressesAndAngle);

        if (defaultStress)
        {
            directionVectors[0] = directionVectors[3] = 1.0;
            directionVectors[1] = directionVectors[2] = 0.0;
            return;
        }

        // The zero state was already handled, so scaleFactor is a real reciprocal here.
        ComputeDirectionVectors2DOriginal(
            stressState, principalStressesAndAngle, directionVectors, scaleFactor);

    } // ComputeDirectionVectors2D


    public static void ComputeDirectionVectors2DOriginal(
        IReadOnlyList<double> stressState, IReadOnlyList<double> principalStressesAndAngle,
        double[] directionVectors, double scaleFactor)
    {
        double entry11 = (stressState[0] - principalStressesAndAngle[0]) * scaleFactor;
        double entry22 = (stressState[1] - principalStressesAndAngle[0]) * scaleFactor;

        // A matrix minus lambda that is zero in every entry means every direction is principal, so
        // the coordinate axes are returned.
        if (Math.Abs(entry11) <= 1.0e-8 
            && Math.Abs(entry22) <= 1.0e-8 
            && Math.Abs(stressState[2]) <= 1.0e-8)
        {
            directionVectors[0] = directionVectors[3] = 1.0;
            directionVectors[1] = directionVectors[2] = 0.0;
            return;
        }

        // With no normal stress the principal axes lie at 45 degrees, and the second vector is the
        // first rotated by 90 degrees.
        if (Math.Abs(stressState[0]) <= 1.0e-8
            && Math.Abs(stressState[1]) <= 1.0e-8
            && Math.Abs(stressState[2]) > 1.0e-8)
        {
            // This is a pure shear stress state.  
            double value = 0.5 * Math.Sqrt(2.0);
            double signedValue = principalStressesAndAngle[0] * stressState[2] >= 0.0 ? value : -value;
            directionVectors[0] = value;
            directionVectors[1] = signedValue;
            directionVectors[2] = signedValue;
            directionVectors[3] = -value;
            return;
        }

        double entry21 = -stressState[2] * scaleFactor;

        double vectorComponent0;
        double vectorComponent1;

        // The row with the larger diagonal entry is solved to avoid dividing by a diagonal entry
        // near zero.
        if (Math.Abs(entry11) >= Math.Abs(entry22))
        {
            // We use the first equation.
            double quotient = entry21 / entry11;
            vectorComponent1 = 1.0 / Math.Sqrt(1.0 + quotient * quotient);
            vectorComponent0 = quotient * vectorComponent1;
        }
        else
        {
            // We use the second equation.
            double quotient = entry21 / entry22;
            vectorComponent0 = 1.0 / Math.Sqrt(1.0 + quotient * quotient);
            vectorComponent1 = quotient * vectorComponent0;
        }

        directionVectors[0] = vectorComponent0;
        directionVectors[1] = vectorComponent1;
        // The second vector is the first rotated by -90 degrees, so the pair is orthonormal.
        directionVectors[2] = vectorComponent1;
        directionVectors[3] = -vectorComponent0;       

    } // ComputeDirectionVectors2DOriginal


    /// <summary>
    /// This function computes the direction vector elements for the input stress state and
    /// the corresponding principal stress value. The principal directions are along 
    /// the sesample space dimensions. The functions returns the principal stress
    /// direction vectors directions corresponding to the input principal stress value.
    /// </summary>    
    /// <param name="stressState">The stress state based on a (0, 1) coordinate system.</param>
    /// <param name="principalStress">The input principal stress.
    /// </param>
    /// <returns> The two direction vectors components corresponding to the input principal stress.
    /// </returns>
    public static (double, double) Compute2DVectorElements(
        IReadOnlyList<double> stressState, double principalStress,
        double scaleFactor)
    {
        double entry11 = (stressState[0] - principalStress) * scaleFactor;
        double entry22 = (stressState[1] - principalStress) * scaleFactor;
        double entry21 = -stressState[2] * scaleFactor;

        double vectorComponent0;
        double vectorComponent1;

        if (Math.Abs(entry11) >= Math.Abs(entry22))
        {
            // We use the first equation.
            double quotient = entry21 / entry11;
            vectorComponent1 = 1.0 / Math.Sqrt(1.0 + quotient * quotient);
            vectorComponent0 = quotient * vectorComponent1;
        }
        else
        {
            // We use the second equation.
            double quotient = entry21 / entry22;
            vectorComponent0 = 1.0 / Math.Sqrt(1.0 + quotient * quotient);
            vectorComponent1 = quotient * vectorComponent0;
        }

        return (vectorComponent0, vectorComponent1);

    } // Compute2DVectorElements


    /// <summary>
    /// This function computes the direction vectors for the input stress state and
    /// the corresponding principal stress values. The principal directions are along 
    /// the sesample space dimensions. The functions returns the principal stress
    /// direction vectors directions corresponding to the input principal stress value.
    /// </summary>    
    /// <param name="stressState">The stress state associated based on a (0, 1) coordinate system.</param>
    /// <param name="principalStressesAndAngle">The first  value is the largest principal stress eigenvalue and
    /// the second the smallest principal stress eigenvalue. The second values is the principal angle. 
    /// </param>
    /// <remarks>
    /// Original fatc::ComputeDirectionVectors2DTan2Theta(fatno n,fatn* ce,fatn* eig,fatn* vec)
    /// </remarks>
    public static void ComputeDirectionVectors2DTan2Theta(
        IReadOnlyList<double> stressState, IReadOnlyList<double> principalStressesAndAngle,
        double[] directionVectors)
    {
        double tanTwoTheta = 0.0;
        // This is tan 2 theta; with equal normal stresses the division gives infinity or NaN,
        // handled below.
        double theta = 2.0 * stressState[2] / (stressState[0] - stressState[1]);

        if (double.IsFinite(theta))
        {
            tanTwoTheta = theta;
        }
        else if (stressState[2] > 0.0)
        {
            // Infinity makes Atan give 90 degrees, so theta is 45 degrees; a zero shear over a
            // zero difference keeps 0.
            tanTwoTheta = double.PositiveInfinity;
        }
        else if (stressState[2] < 0.0)
        {
            tanTwoTheta = double.NegativeInfinity;
        }

        // Despite the name, this is theta, half of atan(tan 2 theta), which lies in (-45, 45]
        // degrees. Example: tan 2 theta = 1 gives 22.5 degrees.
        double twoTheta = 0.5 * Math.Atan(tanTwoTheta);
        double cosValue = Math.Cos(twoTheta);
        double sinValue = Math.Sin(twoTheta);
        directionVectors[0] = cosValue;
        directionVectors[1] = sinValue;
        directionVectors[2] = sinValue;
        directionVectors[3] = -cosValue;

    } // ComputeDirectionVectors2DTan2Theta


    /// <summary>
    /// Copies the direction vectors from array to list form (3D).
    /// </summary>
    private void SetResults()
    {
        NumberOfPrincipalStresses = 3;
        PrincipalStresses = [_principalStresses[0], _principalStresses[1], _principalStresses[2]];
        List<double[]> directionVectors = [];
        directionVectors.Add([_directionVectors[0], _directionVectors[1], _directionVectors[2]]);
        directionVectors.Add([_directionVectors[3], _directionVectors[4], _directionVectors[5]]);
        directionVectors.Add([_directionVectors[6], _directionVectors[7], _directionVectors[8]]);
        DirectionVectors = directionVectors;
    }


    /// <summary>
    /// Copies the direction vectors from array to list form (2D).
    /// </summary>
    private void SetResults2D()
    {
        NumberOfPrincipalStresses = 2;
        PrincipalStresses = [_principalStresses[0], _principalStresses[1]];
        List<double[]> directionVectors = [];
        directionVectors.Add([_directionVectors[0], _directionVectors[1]]);
        directionVectors.Add([_directionVectors[2], _directionVectors[3]]);
        DirectionVectors = directionVectors;
    }


    /// <summary>
    /// This function computes the stress invariants for a 3D (coefficentCnt == 6)
    /// and for AxiSym case (coefficentCnt == 5).
    /// </summary>
    public static void ComputeStressInvariants(
        double strMaxInv, IReadOnlyList<double> stressState, int numberOfStressCoefficients,
        double[] stressInvariants, double rLimit2)
    {
        // The axisymmetric layout treats the third normal stress as zero, so the normal components
        // are s1 and s2 and the shears are s3 to s5.
        if (numberOfStressCoefficients == 5)
        {
            // Computations for AXI-SYMMETRIC -.-.-.-.-.-.-.-.-.-.-

            double s1 = stressState[0] * strMaxInv;
            double s2 = stressState[1] * strMaxInv;
            double s3 = stressState[2] * strMaxInv;
            double s4 = stressState[3] * strMaxInv;
            double s5 = stressState[4] * strMaxInv;

            // Protection against zero stresses. -.-.-.-.-.-.-.-.-.-.-.-.-

            if (Math.Abs(s1) < rLimit2) { s1 = 0.0; }
            if (Math.Abs(s2) < rLimit2) { s2 = 0.0; }
            if (Math.Abs(s3) < rLimit2) { s3 = 0.0; }
            if (Math.Abs(s4) < rLimit2) { s4 = 0.0; }
            if (Math.Abs(s5) < rLimit2) { s5 = 0.0; }

            // The three values are the trace, the sum of principal minors and the determinant of
            // the scaled tensor.
            stressInvariants[0] = s1 + s2;
            stressInvariants[1] = s1 * s2 - s3 * s3 - s4 * s4 - s5 * s5;
            stressInvariants[2] = 2.0 * s3 * s4 * s5 - s1 * s5 * s5 - s2 * s4 * s4;

            return;
        }

        if (numberOfStressCoefficients == 6)
        {
            // Computations for 3D.

            double s1 = stressState[0] * strMaxInv;
            double s2 = stressState[1] * strMaxInv;
            double s3 = stressState[2] * strMaxInv;
            double s4 = stressState[3] * strMaxInv;
            double s5 = stressState[4] * strMaxInv;
            double s6 = stressState[5] * strMaxInv;

            // Protection against zero stresses. -.-.-.-.-.-.-.-.-.-.-.-.-

            if (Math.Abs(s1) < rLimit2) { s1 = 0.0; }
            if (Math.Abs(s2) < rLimit2) { s2 = 0.0; }
            if (Math.Abs(s3) < rLimit2) { s3 = 0.0; }
            if (Math.Abs(s4) < rLimit2) { s4 = 0.0; }
            if (Math.Abs(s5) < rLimit2) { s5 = 0.0; }
            if (Math.Abs(s6) < rLimit2) { s6 = 0.0; }

            stressInvariants[0] = s1 + s2 + s3;
            stressInvariants[1] = s1 * s2 + s2 * s3 + s3 * s1 - s4 * s4 - s5 * s5 - s6 * s6;
            stressInvariants[2] = s1 * s2 * s3 + 2.0 * s4 * s5 * s6 - s1 * s6 * s6 - s2 * s5 * s5 - s3 * s4 * s4;
        }

    } // ComputeStressInvariants


    /// <summary>
    /// This function computes a scale factor that is used to control the magnitude of the
    /// stress state. It also handles the special case when we have an undifined stress state.
    /// </summary>
    private static (double, bool) ComputeScaleFactor2D(
        IReadOnlyList<double> stressState, IReadOnlyList<double> principalStresses)
    {
        double maxStress = Math.Max(Math.Abs(principalStresses[0]), Math.Abs(principalStresses[1]));
        bool defaultStress = false;

        foreach (double stressCoefficient in stressState)
        {
            maxStress = Math.Max(maxStress, Math.Abs(stressCoefficient));
        }

        // Unlike the 3D path, only an exactly zero state counts as default here.
        if (maxStress <= 0.0)
        {
            maxStress = 1.0;
            defaultStress = true;
        }
        else
        {
            maxStress = 1.0 / maxStress;
        }

        return (maxStress, defaultStress);

    } // ComputeScaleFactor2D


    /// <summary>
    /// This function initializes the coefficient matrix.
    /// </summary>
    private static void InitializeTheCoefficientMatrix(
        IReadOnlyList<double> stressState, double[] coefficientMatrix,
        double scaleFactor, int numberOfStressCoefficients)
    {
        if (numberOfStressCoefficients == 6)
        {
            coefficientMatrix[0] = stressState[0] * scaleFactor;
            coefficientMatrix[1] = stressState[1] * scaleFactor;
            coefficientMatrix[2] = stressState[2] * scaleFactor;
            coefficientMatrix[3] = stressState[3] * scaleFactor;
            coefficientMatrix[4] = stressState[4] * scaleFactor;
            coefficientMatrix[5] = stressState[5] * scaleFactor;
            return;
        }

        // This is the AXI-SYM formulation.

        coefficientMatrix[0] = stressState[0] * scaleFactor;
        coefficientMatrix[1] = stressState[1] * scaleFactor;
        // Axisymmetric input has no third normal stress, so that diagonal entry is zero and the
        // shears shift up one slot.
        coefficientMatrix[2] = 0.0;
        coefficientMatrix[3] = stressState[2] * scaleFactor;
        coefficientMatrix[4] = stressState[3] * scaleFactor;
        coefficientMatrix[5] = stressState[4] * scaleFactor;

        return;

    } // InitializeTheCoefficientMatrix


    /// <summary>
    /// This function computes the three determinants required in the first task to get the
    /// direction vectors.
    /// </summary>
    private static (double, double, double) ComputeTheDeterminants(
        double lambda, IReadOnlyList<double> coefficientMatrix)
    {
        // Each value is a 2x2 principal minor of the matrix minus lambda: 1 uses rows 0 and 1, 2
        // uses rows 1 and 2, and 3 uses rows 0 and 2.
        double det1 = (coefficientMatrix[0] - lambda) * (coefficientMatrix[1] - lambda) -
                      coefficientMatrix[3] * coefficientMatrix[3];

        double det2 = (coefficientMatrix[1] - lambda) * (coefficientMatrix[2] - lambda) -
                      coefficientMatrix[5] * coefficientMatrix[5];

        double det3 = (coefficientMatrix[0] - lambda) * (coefficientMatrix[2] - lambda) -
                      coefficientMatrix[4] * coefficientMatrix[4];

        return (det1, det2, det3);

    } // ComputeTheDeterminants


    /// <summary>
    /// This function choose the wanted determinant based on the square root condition.
    /// </summary>
    private static (int, double) ChooseMatrix((double, double, double) determinants, int vector = 1)
    {
        // The minor with the largest absolute value is chosen, since it gives the best-conditioned
        // 2x2 solve.
        double temp = determinants.Item1 ;
        double temp1 = Math.Abs(temp);

        int matrix = 1;

        if (Math.Abs(determinants.Item2) > temp1)
        {
            matrix = 2;
            temp = determinants.Item2;
            temp1 = Math.Abs(temp);
        }

        if (Math.Abs(determinants.Item3) > temp1)
        {
            matrix = 3;
            temp = determinants.Item3;
            temp1 = Math.Abs(temp);
        }

        // temp1 holds the absolute value of the chosen minor, so the test catches the case where
        // all minors are zero.
        if (temp1 <= 0.0)
        {
            throw new ApplicationException(
                "PrincipalStressComputerAnalytic.ChooseMatrix -- Cannot compute the "
                + (vector == 1 ? "first" : "second") + " direction vector.");
        }

        return (matrix, temp);

    } // ChooseMatrix


    private static void GetEntries(
        int matrix, IReadOnlyList<double> coefficientMatrix,
        double lambda, double[] entries)
    {
        if (matrix == 1)
        {
            entries[0] = coefficientMatrix[1] - lambda;
            entries[1] = -coefficientMatrix[3];
            entries[2] = -coefficientMatrix[3];
            entries[3] = coefficientMatrix[0] - lambda;
            entries[4] = -coefficientMatrix[4];
            entries[5] = -coefficientMatrix[5];
        }
        else if (matrix == 2)
        {
            entries[0] = coefficientMatrix[2] - lambda;
            entries[1] = -coefficientMatrix[5];
            entries[2] = -coefficientMatrix[5];
            entries[3] = coefficientMatrix[1] - lambda;
            entries[4] = -coefficientMatrix[3];
            entries[5] = -coefficientMatrix[4];
        }
        else if (matrix == 3)
        {
            entries[0] = coefficientMatrix[2] - lambda;
            entries[1] = -coefficientMatrix[4];
            entries[2] = -coefficientMatrix[4];
            entries[3] = coefficientMatrix[0] - lambda;
            entries[4] = -coefficientMatrix[3];
            entries[5] = -coefficientMatrix[5];
        }

    } // GetEntries


    private static void ComputeDirectionVector(
        (int, double) matrix, double[] entries, double[] directionVectors, int offSet = 0)
    {
        // Cramer's rule on the chosen 2x2 system, with the free component fixed at 1, followed by
        // normalization to unit length.
        double temp1 = 1.0 / matrix.Item2;
        double directionVectorValue0 = (entries[0] * entries[4] + entries[2] * entries[5]) * temp1;
        double directionVectorValue1 = (entries[1] * entries[4] + entries[3] * entries[5]) * temp1;
        double temp2 = 1.0 / Math.Sqrt(1.0 + directionVectorValue0 * directionVectorValue0 +
                       directionVectorValue1 * directionVectorValue1);
        directionVectorValue0 *= temp2;
        directionVectorValue1 *= temp2;

        // The free component is the axis left out of the chosen minor, so it goes in slot 2, 0 or
        // 1 respectively.
        if (matrix.Item1 == 1)
        {
            directionVectors[offSet] = directionVectorValue0;
            directionVectors[offSet + 1] = directionVectorValue1;
            directionVectors[offSet + 2] = temp2;
        }
        else if (matrix.Item1 == 2)
        {
            directionVectors[offSet] = temp2;
            directionVectors[offSet + 1] = directionVectorValue0;
            directionVectors[offSet + 2] = directionVectorValue1;
        }
        else if (matrix.Item1 == 3)
        {
            directionVectors[offSet] = directionVectorValue0;
            directionVectors[offSet + 1] = temp2;
            directionVectors[offSet + 2] = directionVectorValue1;
        }

    } // ComputeDirectionVector


} // PrincipalStressComputerAnalytic
