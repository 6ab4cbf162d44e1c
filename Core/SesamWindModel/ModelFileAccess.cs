using MELVENIX.Sesam.Wind.Helpers.String;

namespace SesamWindModel;

/// <summary>
/// Reading of the list-valued entries of the workspace (load factors given as "1.1;0.9": the first
/// for the run, the second for a second permanent-load run).
/// </summary>
public static class ModelFileAccess
{
    /// <summary>
    /// The numbers of a semicolon-separated entry; unparsable items are dropped and the list is
    /// filled up to minNoOfValues with 1 (the neutral load factor).
    /// </summary>
    public static List<double> GetListOfEntriesAsDouble(this string entry, int minNoOfValues)
    {
        return StringToDouble.Convert(entry, minNoOfValues, 1.0).ToList();
    }

    /// <summary>
    /// Fills in what a combination saved by an older version lacks: a unique id and the gravity and
    /// buoyancy factors.
    /// </summary>
    public static void CheckAndUpdateSomeDlcVariables(SesamWindExtensionSetUpWaveWindCombination combination)
    {
        if (string.IsNullOrEmpty(combination.UniqueId))
        {
            combination.UniqueId = Guid.NewGuid().ToString();
        }

        if (string.IsNullOrWhiteSpace(combination.LoadFactorGravity))
        {
            combination.LoadFactorGravity = "1";
        }

        if (string.IsNullOrWhiteSpace(combination.LoadFactorBuoyancy))
        {
            combination.LoadFactorBuoyancy = "1";
        }
    }

    public static double GetGravityForThisRun(bool isUlsRunWithSecondPermLoad, SesamWindExtensionSetUpWaveWindCombination combination)
        => ForThisRun(isUlsRunWithSecondPermLoad, combination.LoadFactorGravity);

    public static double GetBuoyancyForThisRun(bool isUlsRunWithSecondPermLoad, SesamWindExtensionSetUpWaveWindCombination combination)
        => ForThisRun(isUlsRunWithSecondPermLoad, combination.LoadFactorBuoyancy);

    private static double ForThisRun(bool isUlsRunWithSecondPermLoad, string entry)
    {
        var factors = GetListOfEntriesAsDouble(entry, 1);
        return isUlsRunWithSecondPermLoad && factors.Count > 1 ? factors[1] : factors[0];
    }
}
