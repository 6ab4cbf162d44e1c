using System;
using System.Globalization;
using System.IO;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.Decoder;

/// <summary>
/// This class builds readers for SIF or SIN model files. Each create method checks first that the
/// file exists.
/// </summary>
public static class SifDataReaderFactory
{
    /// <summary>
    ///     Make sure that the file exists.
    /// </summary>
    private static void InputFileExists(FileInfo modelFileInfo)
    {
        // A missing file raises a general Exception, not an IOException.
        if (!modelFileInfo.Exists)
            throw new Exception(message: "The model file: " + Environment.NewLine +
                                         "   " + modelFileInfo.FullName + Environment.NewLine +
                                         "does not exist." + Environment.NewLine);
    }

    /// <summary>
    ///     Opens a superelement assembly from its top-level model file. The files of the other
    ///     superelement types are looked up beside it under the same naming, prefix + "T" + type +
    ///     extension (e.g. JacketT1.FEM gives JacketT3.FEM for type 3), and their results as
    ///     prefix + "R" + type + ".SIN"; files not found are listed in MissingFiles. A model file
    ///     without a superelement hierarchy gives an assembly whose Hierarchy is null.
    /// </summary>
    public static ISuperElementAssemblyReader CreateAssembly(string userFolder, string modelFile)
    {
        var modelFileInfo = new FileInfo(fileName: modelFile);
        InputFileExists(modelFileInfo: modelFileInfo);
        var topLevelAdapter = new SifModelFileAdapter(userFolder: userFolder, modelFileInfo: modelFileInfo,
            processSelectedDataTypes: false, modelFileType: StaticHelper.GetSifFileTypeTop(modelFileInfo));
        // Loading the top-level file builds its hierarchy.
        topLevelAdapter.CreateModel();
        if (topLevelAdapter.Hierarchy == null)
            return new PlainModelAssembly(topLevelAdapter);

        var match = System.Text.RegularExpressions.Regex.Match(modelFileInfo.Name, @"^(.*)T(\d+)(\.[^.]+)$",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        int rootSeltyp = topLevelAdapter.Hierarchy.Root.SuperElementType;
        string prefix = match.Success ? match.Groups[1].Value : Path.GetFileNameWithoutExtension(modelFileInfo.Name);
        string extension = match.Success ? match.Groups[3].Value : modelFileInfo.Extension;
        var files = new Dictionary<int, FileInfo> { [rootSeltyp] = modelFileInfo };
        var missing = new Dictionary<int, string>();
        var resultFiles = new Dictionary<int, FileInfo>();
        var missingResults = new Dictionary<int, string>();
        foreach (int seltyp in topLevelAdapter.Hierarchy.DistinctSuperElementTypes)
        {
            var typeFile = new FileInfo(Path.Combine(modelFileInfo.DirectoryName!, prefix + "T" + seltyp.ToString(CultureInfo.InvariantCulture) + extension));
            if (seltyp != rootSeltyp)
            {
                if (typeFile.Exists) files[seltyp] = typeFile;
                else missing[seltyp] = typeFile.FullName;
            }
            var resultFile = new FileInfo(Path.Combine(modelFileInfo.DirectoryName!, prefix + "R" + seltyp.ToString(CultureInfo.InvariantCulture) + CoreDefinitions.NAMESINEXT));
            if (resultFile.Exists) resultFiles[seltyp] = resultFile;
            else missingResults[seltyp] = resultFile.FullName;
        }
        return new SuperElementAssemblyAdapter(userFolder, topLevelAdapter,
            new ResolvedFileSet(files, missing, rootSeltyp), new ResolvedFileSet(resultFiles, missingResults, rootSeltyp));
    }

    /// <summary>The assembly of a model file without superelements: only its own reader, no hierarchy.</summary>
    private sealed class PlainModelAssembly(SifModelFileAdapter topLevelAdapter) : ISuperElementAssemblyReader
    {
        private static InvalidOperationException NoHierarchy() => new("The model has no superelement hierarchy.");
        public ISuperElementHierarchy Hierarchy => null;
        public ResolvedFileSet ResolvedFiles => null;
        public ResolvedFileSet ResolvedResultFiles => null;
        public ISuperElementDataReader GetReader(int ihref) => throw NoHierarchy();
        public ISuperElementDataReader GetReaderByType(int seltyp) => throw NoHierarchy();
        public IReadOnlySet<int> PresentSuperElementTypes => new HashSet<int>();
        public ISuperElementDataReader TopLevelReader => topLevelAdapter;
        public ISifDataReader GetResultReader(int ihref) => throw NoHierarchy();
        public ISifDataReader GetResultReaderByType(int seltyp) => throw NoHierarchy();
        public IReadOnlyCollection<int> LoadedTypes => Array.Empty<int>();
        public IReadOnlyList<(int, double, double, double)> GetTransformedNodes(int ihref) => throw NoHierarchy();
        public void Dispose() => topLevelAdapter.Dispose();
    }

    /// <summary>
    ///     Creates the specified reader for the SIF data given as the model file.
    ///     The reader uses SIN file backing file for data retrieval if the model file
    ///     is not a SIN file and the size of the input file
    ///     is larger than GlobalConfiguration.SinBackingDataFileSizeThresholdMb.
    ///     Must have the input files as model file to call this overload.
    /// </summary>
    /// <param name="userFolder">The user folder.</param>
    /// <param name="modelFile">Input data file in SIF or SIN format.</param>
    /// <param name="processSelectedDataTypes">If true, a pre-process is done before running this constructor.</param>
    /// <param name="usedSinBacking"></param>
    /// <returns>SifModelFileAdapter.</returns>
    /// <exception cref="IOException"></exception>
    public static ISifDataReader CreateAutoSinBacking(string userFolder, string modelFile,
        bool processSelectedDataTypes, out bool usedSinBacking)
    {
        var modelFileInfo = new FileInfo(fileName: modelFile);
        InputFileExists(modelFileInfo: modelFileInfo);
        // The file type comes from the top of the file, not from its extension.
        var sifFileType = StaticHelper.GetSifFileTypeTop(modelFileInfo);
        // If the file is not a SIN file and the file is large enough use the reader with database backing:
        if (sifFileType != CoreDefinitions.SifFileType.Sin &&
            modelFileInfo.Length > 1048576L * GlobalConfiguration.SinBackingDataFileSizeThresholdMb)
        {
            // SIN files, and files at or below the threshold, always use the plain adapter.
            usedSinBacking = true;
            return new SifModelFileAdapterSinDatabase(userFolder: userFolder, fileInfo: modelFileInfo,
                processSelectedDataTypes: processSelectedDataTypes, filetype: sifFileType);
        }

        usedSinBacking = false;
        return new SifModelFileAdapter(userFolder: userFolder, modelFileInfo: modelFileInfo,
            processSelectedDataTypes: processSelectedDataTypes, modelFileType: sifFileType);
    }

    /// <summary>
    ///     Create the specified reader for the SIF data given as a string modelFile.
    ///     Must have the input files as model file to call this overload,
    ///     otherwhise use Create(fullPathDirectory, SIFData).
    /// </summary>
    /// <param name="userFolder"></param>
    /// <param name="modelFile"></param>
    /// <param name="processSelectedDataTypes"></param>
    /// <returns></returns>
    public static ISifDataReader Create(string userFolder, string modelFile, bool processSelectedDataTypes)
    {
        var modelFileInfo = new FileInfo(fileName: modelFile);
        return Create(userFolder: userFolder, modelFileInfo: modelFileInfo,
            processSelectedDataTypes: processSelectedDataTypes);
    }

    /// <summary>
    ///     Create the specified reader for the SIF data given as a fileInfo modelFile.
    /// </summary>
    /// <param name="userFolder"></param>
    /// <param name="modelFileInfo"></param>
    /// <param name="processSelectedDataTypes"></param>
    /// <returns></returns>
    /// <exception cref="IOException"></exception>
    public static ISifDataReader Create(string userFolder, FileInfo modelFileInfo, bool processSelectedDataTypes)
    {
        InputFileExists(modelFileInfo: modelFileInfo);
        var sifFileType = StaticHelper.GetSifFileTypeTop(modelFileInfo);
        return new SifModelFileAdapter(userFolder: userFolder, modelFileInfo: modelFileInfo,
            processSelectedDataTypes: processSelectedDataTypes, modelFileType: sifFileType);
    }

    /// <summary>
    ///     Gets the indexed model base.
    /// </summary>
    /// <param name="userFolder">The user folder.</param>
    /// <param name="modelFile">The model file.</param>
    /// <param name="processSelectedDataTypes">If true, a pre-process is done before running this constructor.</param>
    /// <returns>SifDataReaderIndexed.</returns>
    /// <exception cref="Exception">SifModelFileAdapterFactory.GetIndexedModelBase -- Error:  + errorCode.ToString(CultureInfo.InvariantCulture)</exception>
    public static ISifDataReader GetIndexedModelBase(string userFolder, string modelFile,
        bool processSelectedDataTypes)
    {
        var sifSearchManager = Create(userFolder: userFolder, modelFile: modelFile,
            processSelectedDataTypes: processSelectedDataTypes);
        // The model is built here. Any error code other than 0 is raised as an exception instead
        // of returning a partly built reader.
        var errorCode = sifSearchManager.CreateModel();
        if (errorCode == 0) return sifSearchManager;

        throw new Exception($"SifModelFileAdapterFactory.GetIndexedModelBase -- Error: {errorCode.ToString(provider: CultureInfo.InvariantCulture)}");
    }
}
