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
