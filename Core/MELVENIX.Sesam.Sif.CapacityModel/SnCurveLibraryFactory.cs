using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Factory class for creating <see cref="ISnCurveLibrary"/> instances.
/// </summary>
public static class SnCurveLibraryFactory
{
    /// <summary>
    /// Creates an <see cref="ISnCurveLibrary"/> by reading standard S-N curve specifications from the
    /// <c>EngineDefinedSnCurves.txt</c> file in the specified directory.
    /// </summary>
    /// <param name="snCurveFolder">Source folder for standard S-N-curve files.</param>
    /// <param name="unitAdapter">Adapter for engineering quantities.</param>
    /// <param name="writeSnCurveList">If true, a file with all S-N-curves made out of the spec files will be written to the source folder.</param>
    public static ISnCurveLibrary Create(string snCurveFolder, IUnitAdapter unitAdapter, bool writeSnCurveList = false)
    {
        // Reads only EngineDefinedSnCurves.txt from the folder; a missing file makes File.OpenRead
        // throw.
        return new SnCurveLibrary(snCurveFolder, unitAdapter, writeSnCurveList);
    }

    /// <summary>
    /// Creates an <see cref="ISnCurveLibrary"/> from the specified S-N-curve input files.
    /// All S-N curves given in the input <paramref name="snCurveFiles"/> will be considered to define the source S-N curve definitions.
    /// If the same Institution-name-pair appears in several input files, then the FIRST of these pairs will be used.
    /// </summary>
    /// <param name="snCurveFiles">List of S-N-curve input files.</param>
    /// <param name="unitAdapter">Adapter for engineering quantities.</param>
    /// <param name="writeSnCurveListToCWD">If true, a file with all S-N-curves made out of the spec files will be written to the current working directory.</param>
    public static ISnCurveLibrary Create(List<string> snCurveFiles, IUnitAdapter unitAdapter, bool writeSnCurveListToCWD = false)
    {
        // On duplicate institutions the first file wins; see the constructor for how curves are
        // merged.
        return new SnCurveLibrary(snCurveFiles, unitAdapter, writeSnCurveListToCWD);
    }
}
