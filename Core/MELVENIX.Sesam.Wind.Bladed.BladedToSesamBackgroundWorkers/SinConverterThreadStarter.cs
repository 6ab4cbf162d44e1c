/*
 * Converts Bladed results into a SIN file by way of a temporary copy. ConvertToSinFile first
 * removes any existing target and reads the structure model. It then has StartConversion write
 * into a new GUID-named folder under "Temp" beside the target. Only after a successful conversion
 * does it copy the SIN, and an SIF file of the same name if one was produced, over the target and
 * delete the temporary folder. Problems come back as messages in the returned list rather than as
 * exceptions, and StartConversion reports its own outcome as a boolean that it also logs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using MELVENIX.Sesam.Wind.Bladed.Reader;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.StructureWithResultsToSin;

namespace MELVENIX.Sesam.Wind.Bladed.BladedToSesamBackgroundWorkers;

public static class SinConverterThreadStarter
{
    public static List<string> ConvertToSinFile(BladedDataReaderSettings dataReaderSettings, string sinFilePath,
        bool interpolateMidPoint)
    {
        var logMessages = new List<string>();
        try
        {
            //Attempt to delete existing SIN file.
            if (!DeleteSinFileIfExists(sinFilePath))
            {
                logMessages.Add($@"Problem deleting {sinFilePath}. Skipping this file...");
                return logMessages;
            }


            // CreateNewTemporaryPath also creates the folder on disk. Each path is converted to
            // its long form when FileUtils finds that necessary.
            var temporaryFile = FileUtils.GetLongPathIfNeeded(CreateNewTemporaryPath(sinFilePath));
            sinFilePath = FileUtils.GetLongPathIfNeeded(sinFilePath);
            var bladedLoadFile = FileUtils.GetLongPathIfNeeded(dataReaderSettings.BladedLoadFile);
            // The load file is cleared on the caller's settings object, so the read below builds
            // only the structure model. That model supplies the materials for StartConversion,
            // which reads the load file itself.
            dataReaderSettings.BladedLoadFile = null;

            var structureWithResults = new BladedDataReader(dataReaderSettings).ReadStructureFile();

            if (string.IsNullOrEmpty(temporaryFile))
            {
                logMessages.Add("Temporary file name for conversion to SIN cannot be set.");
                return logMessages;
            }

            // This folder is deleted once the result has been copied to the target.
            var temporaryPath = Path.GetDirectoryName(temporaryFile);

            if (string.IsNullOrEmpty(temporaryFile))
            {
                logMessages.Add("Temporary path for conversion to SIN cannot be set.");
                return logMessages;
            }

            var status = StartConversion(
                dataReaderSettings.BladedProjectFile, bladedLoadFile, temporaryFile,
                dataReaderSettings.BladedEfFile, dataReaderSettings.ConvertUndeformedForces, structureWithResults,
                interpolateMidPoint);

            // A failed status returns here, so a partial temporary file is never copied to the target.
            if (!status)
            {
                logMessages.Add($"Error converting to {temporaryFile}.");
                return logMessages;
            }

            // A successful status with no temporary file on disk still counts as a failure.
            if (!File.Exists(temporaryFile))
            {
                logMessages.Add("Error converting.");
                return logMessages;
            }


            //Move to final location
            CopyFromTemporaryFolder(temporaryFile, sinFilePath);
            // If the converter also wrote an SIF file beside the temporary SIN, for example
            // Temp\<guid>\a.SIF, it is copied next to the target as a.SIF.
            var bladedGeneralizedLoadAssociation = Path.ChangeExtension(temporaryFile, "SIF");
            if (File.Exists(bladedGeneralizedLoadAssociation))
            {
                CopyFromTemporaryFolder(bladedGeneralizedLoadAssociation,
                    Path.ChangeExtension(sinFilePath, "SIF"));
            }

            logMessages.Add($"Converted to {sinFilePath}");

            //Delete temporary directory.
            FileUtils.TryToDeleteFolder(temporaryPath);

            return logMessages;
        }
        catch (Exception ex)
        {
            // Any exception becomes a message in the returned list instead of propagating to the
            // caller.
            logMessages.Add(Log.Debug(ex));
            return logMessages;
        }
    }

    /// <summary>
    /// Returns true only when Converter reports success and nothing throws. Errors are logged, not
    /// thrown. A null materialModel leaves the material list empty.
    /// </summary>
    public static bool StartConversion(string bladedProjectFile, string bladedResultFilePath, string outputSin,
        string bladedEfFilePath, bool convertUnDeformedForces, StructureWithResults.StructureWithResults materialModel,
        bool includeBladedLineLoads)
    {
        try
        {
            Log.Debug("bladedProjectFile        : " + bladedProjectFile);
            Log.Debug("bladedResultFilePath     : " + bladedResultFilePath);
            Log.Debug("outputSin                : " + outputSin);
            Log.Debug($"materialModel.Beam.Length: {materialModel?.Beam?.Length}");
            Log.Debug($"materialModel.Node.Length: {materialModel?.Node?.Length}");

            var materials = new List<StructureWithResults.StructureWithResultsBeamMaterial>();

            if (materialModel != null)
                materials = Converter.GetMaterialList(materialModel);

            Log.Debug($"# of Materials {materials?.Count}");

            // Part 1 - Translating input binary file and Bladed Project file to a StructureWithResults model.
            var bladedDataReader = new BladedDataReader(new BladedDataReaderSettings
            {
                BladedProjectFile = bladedProjectFile,
                BladedLoadFile = bladedResultFilePath,
                BladedEfFile = bladedEfFilePath,
                Materials = materials,
                ConvertUndeformedForces = convertUnDeformedForces
            });

            // This second read includes the load file, so the model carries results as well as
            // structure.
            var structureWithResults = bladedDataReader.ReadStructureFile();
            Log.Debug($"structureWithResults.Beam.Length: {structureWithResults.Beam.Length}");

            // Part 2 - Translating the StructureWithResults model to a SIN file.

            var (sucess, errors) = new Converter(
                    structureWithResults,
                    outputSin,
                    Path.ChangeExtension(bladedResultFilePath, "$LI"),
                    Path.ChangeExtension(bladedResultFilePath, "$LE"))
                .Convert(includeBladedLineLoads, includeBladedLineLoads);

            Log.Info(sucess ? "Converted to " + outputSin : "Not converted to " + outputSin);

            if (sucess == false)
            {
                Log.Error(errors);
                return false;
            }
        }
        catch (Exception exception)
        {
            Log.Error("Exception in:StartConversion => ", exception);
            return false;
        }

        return true;
    }

    /// <summary>
    /// For example, D:\out\a.SIN gives D:\out\Temp\&lt;new GUID&gt;\a.SIN. A fresh GUID gives each
    /// call its own folder, and the directory exists before the path is returned.
    /// </summary>
    public static string CreateNewTemporaryPath(string sinFilePath)
    {
        var outputFileName = Path.GetFileName(sinFilePath);
        var tempPath = Path.Combine(Path.GetDirectoryName(sinFilePath), "Temp", Guid.NewGuid().ToString());
        Directory.CreateDirectory(tempPath);
        return Path.Combine(tempPath, outputFileName);
    }

    public static void CopyFromTemporaryFolder(string temporarySinFilePath, string sinFilePath)
    {
        // Overwrites any file already at the target.
        File.Copy(temporarySinFilePath, sinFilePath, true);
    }


    /// <summary>
    /// Returns true when the file is absent or was removed. Returns false when it still exists
    /// after deletion or when any exception occurs, such as a locked file.
    /// </summary>
    public static bool DeleteSinFileIfExists(string sinFileName)
    {
        try
        {
            if (!File.Exists(sinFileName))
            {
                return true;
            }

            File.Delete(sinFileName);
            // Existence is checked again, so a delete that left the file in place still reports
            // failure.
            if (File.Exists(sinFileName))
            {
                return false;
            }

            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Created once for the type and named after the declaring class found through reflection.
    /// </summary>
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(
        MethodBase.GetCurrentMethod()?.DeclaringType);
}
