using System;
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.DataTypes;


namespace MELVENIX.Sesam.Sif.CapacityModel;


/// <summary>
/// This class computes the principal stresses for a given 3D or
/// axi-symmetric stress state by solving the cubic characteristic equation.
/// </summary>
public static class PrincipalStressComputerAnalyticTrials
{
    /// <summary>
    /// Solves the depressed cubic t^3 + B t + C = 0 with x = t + A on the scaled invariants, then
    /// rescales the roots. Example: a uniaxial state (1, 0, 0, 0, 0, 0) gives roots 1, 0 and 0.
    /// </summary>
    public static void ComputePrincipalStressesNickalls(
        IReadOnlyList<double> stressState, double[] principalStresses, 
        double[] stressInvariants, bool useAlgebraicOrder, int numberOfStressCoefficients = 6)
    {
        double stressStateMax = 0.0;
        double strMaxInv = 1.0;     

        for (int i = 0; i < numberOfStressCoefficients; i++)
        {
            stressStateMax = Math.Max(stressStateMax, Math.Abs(stressState[i]));
        }

        if (stressStateMax < 1.0e-30)
        {
            stressStateMax = 1.0;
        }
        else
        {
            strMaxInv = 1.0 / stressStateMax;
        }

        PrincipalStressComputerAnalytic.ComputeStressInvariants(
            strMaxInv, stressState, numberOfStressCoefficients, stressInvariants, 1.0e-8);

        var i1 = -stressInvariants[0];
        var i2 = stressInvariants[1];
        var i3 = -stressInvariants[2];

        // Formulas
        double A = -i1 / 3.0;
        double B = i2 - (i1 * i1) / 3.0;
        double C = (2.0 * i1 * i1 * i1) / 27.0 - (i1 * i2) / 3.0 + i3;
        // D is the sign test for the cubic: greater than 0 gives one real root, less than 0 gives
        // three distinct real roots, and about 0 gives a repeated root.
        double D = C * C + 4.0 * B * B * B / 27.0;

        if (Math.Abs(D) <= 1.0e-8 * (C * C + Math.Abs(4.0 * B * B * B / 27.0)))
        {
            // D == 0 is reported if B and C both equal zero. We may also consider values
            // of D less than some specified tolerance as effectively zero since this will
            // influence the product of three principal values p1, p2, p3
            // which must also be effectively zero.

            if (Math.Abs(B) < 1.0e-8 && Math.Abs(C) < 1.0e-8)
            {
                principalStresses[0] = principalStresses[1] = principalStresses[2] = A * stressStateMax;
                return;
            }

            // For D equal to 0, -3C/(2B) is the double root and 3C/B the single root, both shifted
            // by A.
            double p1 = -3.0 * C / (2.0 * B);
            double p2 = 3.0 * C / B;
            p1 += A;
            p2 += A;

            if (useAlgebraicOrder)
            {
                if (p1 <= p2)
                {
                    principalStresses[0] = p1 * stressStateMax;
                    principalStresses[1] = p1 * stressStateMax;
                    principalStresses[2] = p2 * stressStateMax;
                    return;
                }

                principalStresses[0] = p2 * stressStateMax;
                principalStresses[1] = p1 * stressStateMax;
                principalStresses[2] = p1 * stressStateMax;
                return;
            }

            // Account for the input 0.0 bias being used to get a
            // decent answer so that the maximum and minimum stresses
            // are positive and negative respectively if that can be
            // inferred. Note that the actual signs should not be that
            // important since we multiply the stresses by the direction
            // vectors to derive the stress components and the product
            // is not altered by this transformation. Note that we should
            // discriminyate on the length of the principal stresses, not
            // their values.

            if (p1 >= p2)
            {
                principalStresses[0] = p1 * stressStateMax;
                principalStresses[1] = p1 * stressStateMax;
                principalStresses[2] = p2 * stressStateMax;
                return;
            }

            principalStresses[0] = p2 * stressStateMax;
            principalStresses[1] = p1 * stressStateMax;
            principalStresses[2] = p1 * stressStateMax;

            return;
        }

        double[] p = new double[3];

        // If D > 0 then we have one real solution and two complex ones.
        if (D > 0.0)
        {
            double u = Math.Cbrt((-C / 2.0) + Math.Sqrt(D / 4.0));
            double v = Math.Cbrt((-C / 2.0) - Math.Sqrt(D / 4.0));
            p[0] = u + v + A;
            // The other two roots follow from the trace, each being (sum minus p0) / 2, so a pair
            // is returned with equal values.
            p[1] = p[2] = (-p[0] - i1) / 2.0;
        }
        else
        {
            // If D < 0 then we have three real solutions.
            double z = 2.0 * Math.Sqrt(-B / 3.0);

            if (z < 1.0e-30)
            {
                p[0] = p[1] = p[2] = A;
            }
            else
            {
                // This is the trigonometric form for three real roots; the value is clamped so
                // that rounding cannot make Acos return NaN.
                double value = -4.0 * C / (z * z * z);
                value = Math.Max(-1.0, Math.Min(1.0, value));
                double acosVal = Math.Acos(value) / 3.0;

                p[0] = (z * Math.Cos(acosVal)) + A;
                p[1] = (z * Math.Cos(acosVal + 2.0 * Math.PI / 3.0)) + A;
                p[2] = (z * Math.Cos(acosVal + 4.0 * Math.PI / 3.0)) + A;
            }
        }

        principalStresses[0] = p[0] * stressStateMax;
        principalStresses[1] = p[1] * stressStateMax;
        principalStresses[2] = p[2] * stressStateMax;

        if (useAlgebraicOrder)
        {
            // Perform a decent sorting of the principal stresses unless 
            // the three are equal.
            Array.Sort(principalStresses);
        }

    } // ComputePrincipalStressesNickalls

} // PrincipalStressComputerAnalyticTrials
