using GALDALOR.Sesam.Wind.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile;

namespace MELVENIX.Sesam.Wind.Common;

/// <summary>
/// The file prefixes of a load case's Sestra run: the structure (superelement) files, and the loads
/// and results files the run reads and writes.
/// </summary>
public static class TasksHelper
{
    /// <summary>
    /// The structure file's prefix and superelement number, and the prefix of the loads and results
    /// (X_ with multiple loads files, else the structure prefix with "withWave_").
    /// </summary>
    public static (string superElementFilePrefix, string resultsFilePrefix, int superElementNumber) GetPrefixesAndSuperelementNumber(SesamWindLoadcase lc)
    {
        var (structurePrefix, superElementNumber) = FileNames.GetStructureFilePrefixAndNumber(lc.StructureFileName);
        return (structurePrefix, ExecutionFileHelper.GetWaveLoadsPrefix(lc), superElementNumber);
    }

    public static SestraInputPrefixesModel GetNewSestraInputPrefixes(SesamWindLoadcase lc)
    {
        var (structurePrefix, resultsPrefix, _) = GetPrefixesAndSuperelementNumber(lc);
        return SestraInputPrefixesFactory.CreatePrefixes(structurePrefix, resultsPrefix, lc.UseMultipleLoadsFiles);
    }
}

/// <summary>Workspaces saved by a development build carry this version; they count as current.</summary>
public static class BackwardCompatibility
{
    public const string DevelopmentBuildNo = "1.0.0.0";

    /// <summary>The version of this program (its assembly's).</summary>
    public static Version CurrentVersion => typeof(BackwardCompatibility).Assembly.GetName().Version;

    public static bool IsDevelopmentBuild => CurrentVersion.ToString() == DevelopmentBuildNo;
}

/// <summary>Checks of values against what the Sesam files allow.</summary>
public static class DomainValidation
{
    /// <summary>Superelement numbers are positive (a file name without a number gives -1).</summary>
    public static bool IsValidSuperelementNumber(int superelementNumber) => superelementNumber > 0;
}
