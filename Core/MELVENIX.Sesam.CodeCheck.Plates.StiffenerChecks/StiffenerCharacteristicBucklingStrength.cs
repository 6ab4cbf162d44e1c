#nullable enable

namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

public static class StiffenerCharacteristicBucklingStrength
{
    public const string Reference = "Characteristic buckling strength of girders, see" +
        "MELVENIX-RP-C201, Section 7.9 Resistance parameters for girders.";

    /// <summary>
    /// Compute barLambda (eq. 7.29) and identify whether it is necessary to compute fk (eq. 7.30) or not.
    /// <para>Returns the characteristic buckling strength (fk or fr).</para>
    /// </summary>
    /// <param name="E">modulus of elasticity</param>
    /// <param name="fr">yield stress</param>   
    /// <param name="ie">panel radius of gyration</param>
    /// <param name="zHat">radius of gyration major principle axis</param>
    /// <param name="lkG">buckling length computed for a girders (with fkPlateSide_i)</param>
    public static double ComputeLambdaAndFk(double E, double fr, double ie, double zHat, double lkG, out double barLambda)
    {
        // The Euler strength must be computed first because the reduced slenderness is derived
        // from it.
        double Eulerbucklingstrengthfk = UtilityStiffenerFormulas.EulerBucklingStrength(E, ie, lkG);
        // barLambda is the square root of fr over the Euler strength; for example, fr 355 with an
        // Euler strength of 1420 gives 0.5.
        barLambda = UtilityStiffenerFormulas.FactorTimesSqrtOfRatio(1, fr, Eulerbucklingstrengthfk);
        // At a slenderness of 0.2 or less no buckling reduction applies, so the full fr is
        // returned and ComputeFk is skipped.
        if (barLambda <= 0.2)
        {
            return fr;//characteristic buckling stress fr (N/mm2) for members subjected to axial compression only
        }

        return ComputeFk(fr, zHat, ie, barLambda);
    }

    /// <summary>
    /// Solves the quadratic for the reduction ratio using miu from zHat and ie, then scales fr by
    /// that ratio.
    /// </summary>
    private static double ComputeFk(double fr, double zHat, double ie, double barLambda)
    {
        double miu = UtilityStiffenerFormulas.ComputeMiu(zHat, ie, barLambda);
        double parameterB = UtilityStiffenerFormulas.QuadraticEquationParameterB(miu, barLambda);
        double discriminant = UtilityStiffenerFormulas.QuadraticEquationDiscriminant(barLambda, parameterB, barLambda);
        // A negative discriminant has no real root, so it fails with its value in the message
        // instead of letting a NaN strength propagate.
        if (discriminant < 0)
        {
            throw new System.Exception("StiffenerCharacteristicBucklingStrength.ComputeFk - negative square root argument when computing f_k = " + discriminant.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        double typicalMemberSlendernessRatio = UtilityStiffenerFormulas.CharacteristicBucklingStrengthRatio(parameterB, discriminant, barLambda);

        return fr * typicalMemberSlendernessRatio;//characteristic buckling stress fr (N/mm2) for members subjected to axial compression only
    }
}
