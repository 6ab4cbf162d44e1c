/*
 * Builds the file that is uploaded to Sesam Insight from a project's fatigue or ultimate-limit
 * results. PrepareUploadPackage stores its input in a field that every other method reads. It then
 * either writes a single VTFx file for element-screening reports, or fills a staging folder under
 * the project and zips it. For floating structures the staging folder receives a copy of the FEM
 * file, a VTFx mesh and a JSON report. For other structure types it receives the FEM copy and a
 * serialized setup file, whose wave-wind combinations and analysis specifications depend on the
 * workspace type. Exceptions are caught and returned as a failed FileCreationResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MELVENIX.Sesam.Insight.Integrator.ElementScreeningCheck;
using MELVENIX.Sesam.Insight.Integrator.HotSpotCheck;
using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Wind.DamageResults.Floating;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.Helpers.Feature;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Helpers.Model;
using MELVENIX.Sesam.Wind.Logger;
using SesamWindModel;

namespace MELVENIX.Sesam.Insight.Integrator.Upload;

/// <summary>
/// The input is kept in an instance field, so one instance must not run two PrepareUploadPackage
/// calls at the same time, or the second call replaces the input of the first.
/// </summary>
public class UploadPackageCreator
{
    /// <summary>
    /// Staging folder under the project folder; it is deleted and recreated on each zip run, and
    /// its whole content goes into the zip.
    /// </summary>
    private const string PackedFolderName = "ResultXmlFolder";
    /// <summary>
    /// Zip is written in the project folder root, beside the staging folder rather than inside it,
    /// and is deleted before each run.
    /// </summary>
    private const string ZipPackageName = "SesamInsight.zip";
    /// <summary>
    /// Screening output lives in the project folder itself and is never placed in the staging
    /// folder.
    /// </summary>
    private const string ScreeningResultsFileName = "element-screening-results.vtfx";
    private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// Gives an empty string until PrepareUploadPackage has stored an input; after that it resolves
    /// to the same path as the local inputFolderPath in PrepareZipWithMultipleFiles.
    /// </summary>
    private string InputFolderPath
    {
        get
        {
            if (input == null)
            {
                return string.Empty;
            }

            return FileUtils.GetValidatedPathUnderRoot(input.ProjectFolderPath, PackedFolderName);
        }
    }
    private readonly FloatingDamageReportGenerator jsonReportGenerator = new();
    private readonly HotSpotDataReader hotSpotDataReader = new();
    private readonly VtfxConverter vtfxConverter = new VtfxConverter();

    /// <summary>
    /// Set by PrepareUploadPackage and read by every private method, so those methods rely on that
    /// call having run first.
    /// </summary>
    private PackageCreationInput input;

    public async Task<FileCreationResult> PrepareUploadPackage(PackageCreationInput packageCreationInput)
    {
        try
        {
            input = packageCreationInput; // storing the input parameters to use in other methods
            FileCreationResult fileCreationResult;
            // A null report type also takes the zip branch; for a floating structure,
            // GenerateJsonReport then throws "Invalid report type!" and the failure is returned
            // from the catch in PrepareZipWithMultipleFiles.
            if (input.FloatingFlsReportType != FloatingFlsReportType.ElementScreening)
            {
                // HSA and COA result reports are packed into zip file
                fileCreationResult = await PrepareZipWithMultipleFiles();
            }
            else
            {
                // Screening check will result in a single VTFx file pushed to Sesam Insight
                fileCreationResult = await PrepareSingleVtfxFile();
            }

            return fileCreationResult;
        }
        catch (Exception exception)
        {
            // Also catches exceptions from PrepareSingleVtfxFile, which has no try block of its
            // own.
            string message = "Exception in PrepareUploadPackage: " + Log.Debug(exception);
            Log.Error(message);
            return new FileCreationResult(false, message, null);
        }
    }

    /// <summary>
    /// Result reports are packed into a zip file
    /// </summary>
    private async Task<FileCreationResult> PrepareZipWithMultipleFiles()
    {
        try
        {
            var projectFolderPath = input.ProjectFolderPath;
            var inputFolderPath = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, PackedFolderName);
            var outputFilePath = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, ZipPackageName);
            // Old outputs are removed first, because ZipFile.CreateFromDirectory throws if the zip
            // already exists, and stale staging files would otherwise be packed.
            FileUtils.DeleteFileIfExists(outputFilePath);
            FileUtils.TryToDeleteFolder(inputFolderPath);
            Directory.CreateDirectory(inputFolderPath);
            // copy fem file
            var femFileName = input.Model.ProjectSettings.StructureFile;
            var femFileSourcePath =
                FileUtils.GetValidatedPathUnderRoot(input.ProjectFolderPath, femFileName);
            var femFilePath = FileUtils.GetValidatedPathUnderRoot(inputFolderPath, femFileName);
            // Overwrite is allowed, although the folder was just recreated and is empty.
            File.Copy(femFileSourcePath, femFilePath, true);

            // Floating workspaces get a mesh and a JSON report instead of a setup file; the mesh
            // is written before the report checks run, so a report failure still leaves the mesh
            // in staging.
            if (input.StructureType == StructureType.Floating)
            {
                // Floating workspace
                GenerateMesh();
                string jsonReportContent = GenerateJsonReport();
                await SaveResultsJsonReport(jsonReportContent);
            }
            else
            {
                // Fixed and Jacket requires setup file
                // Create setup file for SIM
                string uploadAccumulatedSetupFilePath = FileUtils.GetValidatedPathUnderRoot(InputFolderPath, "SesamWindManagerSetup.xml");
                // The setup file path lies inside the staging folder, so the serialized setup ends
                // up in the zip; for hot-spot fatigue the same path is also the copy destination
                // in CreateFlsResultsAzureTablesMetadata.
                var (combinations, specs) = CreateCombinationsAndSpecs(input.WorkspaceType, input.Model.WaveWindCombination, uploadAccumulatedSetupFilePath);
                var setUp = new SesamWindExtensionSetUp
                {
                    ProjectSettings = input.Model.ProjectSettings,
                    Version = input.Model.Version,
                    General = input.Model.General,
                    WaveWindCombination = combinations.ToArray(),
                    AnalysisSpecification = specs.ToArray()
                };
                // Only the message from serialization is used, and it is logged; the success flag
                // is discarded.
                var (_, message) = ModelFile.SerializeSetupFile(uploadAccumulatedSetupFilePath, setUp);
                Log.Info($"Serialized SWIM setup file: {message}");
            }

            string inputDirectoryPathForSif = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, inputFolderPath);
            string outputFilePathForSif = FileUtils.GetValidatedPathUnderRoot(projectFolderPath, outputFilePath);
            // Zipping runs on the thread pool, so the caller's thread is not blocked while the
            // folder is compressed.
            await Task.Run(() =>
            {
                ZipFile.CreateFromDirectory(inputDirectoryPathForSif, outputFilePathForSif);
            });
            return new FileCreationResult(true, "File for upload created: " + outputFilePath, outputFilePath);
        }
        catch (Exception exception)
        {
            // The caller gets a generic message; the exception details go only to the log.
            Log.Error("Exception in PrepareZipWithMultipleFiles: ", exception);
            return new FileCreationResult(false,
                "Problems during file preparation for upload to Sesam Insight. Read the log for more information and try again.", null);
        }
    }

    /// <summary>
    /// Screening check results are packed into single *.vtfx file 
    /// </summary>
    private async Task<FileCreationResult> PrepareSingleVtfxFile()
    {
        // Screening results are written straight into the project folder as a single file, with no
        // staging folder or zip.
        var vtfxToUploadPath = FileUtils.GetValidatedPathUnderRoot(input.ProjectFolderPath, ScreeningResultsFileName);
        var vtfxInputParameters = new VtfxInput
        {
            InputFemFullPath = FileUtils.GetValidatedPathUnderRoot(input.ProjectFolderPath, input.Model.ProjectSettings.StructureFile),
            OutputVtfxFullPath = vtfxToUploadPath,
            ModelName = input.Model.ProjectSettings.StructureFile,
            AccumulatedDamageResults = input.FloatingFlsResults,
            FlsSettingsDescription = input.FloatingFlsDescription
        };
        // Conversion runs on the thread pool and yields a success flag plus a message.
        var (success, message) = await Task.Run(() => new VtfxConverter().CreateVtfxModel(vtfxInputParameters));
        // On failure the converter's own message is shown; on success a message is built that
        // names only the file, not the full path.
        var dialogMessages = !success
            ? new List<string> { message }
            : new List<string> { "Local VTFx file with element screening results successfully created: " + Path.GetFileName(vtfxToUploadPath) + "." };
        // The output path is returned whether or not conversion succeeded.
        return new FileCreationResult(success, dialogMessages, new List<string>{vtfxToUploadPath});
    }

    /// <summary>
    /// The mesh file name comes from the structure file name, so a structure file named "tower.FEM"
    /// gives "tower_mesh.vtfx" in the staging folder.
    /// </summary>
    private void GenerateMesh()
    {
        var vtfxInputParameters = new VtfxInput
        {
            InputFemFullPath = FileUtils.GetValidatedPathUnderRoot(input.ProjectFolderPath, input.Model.ProjectSettings.StructureFile),
            OutputVtfxFullPath = FileUtils.GetValidatedPathUnderRoot(InputFolderPath, $"{Path.GetFileNameWithoutExtension(input.Model.ProjectSettings.StructureFile)}_mesh.vtfx"),
            ModelName = input.Model.ProjectSettings.StructureFile
        };
        var (success, message) = vtfxConverter.CreateMesh(vtfxInputParameters);
        if (!success)
        {
            // Throwing here aborts the whole zip preparation through its catch block.
            throw new Exception("Failed to create mesh: " + message);
        }
    }

    /// <summary>
    /// Checks run in this order: hot-spot data, then results, then report type. The first one that
    /// fails decides the error message.
    /// </summary>
    private string GenerateJsonReport()
    {
        string hotSpotModelFileNameWithPath = FileUtils.GetValidatedPathUnderRoot(input.ProjectFolderPath, input.Model.ProjectSettings.SesamCoreHotSpotModelFile);
        var hotSpotsData = hotSpotDataReader.ReadHotSpotsData(hotSpotModelFileNameWithPath);
        if (hotSpotsData.Count < 1)
        {
            throw new ApplicationException("Unable to read hot spots data!");
        }
        if (!input.FloatingFlsResults.Any())
        {
            throw new ApplicationException("Cannot find any results to upload!");
        }
        if (!input.FloatingFlsReportType.HasValue)
        {
            throw new ApplicationException("Invalid report type!");
        }
        // The results are labelled "Accumulated" in the report data.
        var floatingFlsReportData = new FloatingFlsReportData(input.FloatingFlsReportType.Value, input.FloatingFlsResults, input.FloatingFlsDescription, "Accumulated");
        return jsonReportGenerator.CreateReportJson(floatingFlsReportData, hotSpotsData, null, false);
    }

    private async Task SaveResultsJsonReport(string jsonReportContent)
    {
        var jsonFolderPath = FileUtils.GetValidatedPathUnderRoot(InputFolderPath, "properties-input");
        Directory.CreateDirectory(jsonFolderPath);
        // The JSON file is named after the report type's description with spaces turned into
        // hyphens, so a description such as "Hot Spot" gives "Hot-Spot.json" under
        // properties-input.
        var jsonFileName = input.FloatingFlsReportType.GetDescription().Replace(' ', '-');
        string jsonFilePath = FileUtils.GetValidatedPathUnderRoot(jsonFolderPath, $"{jsonFileName}.json");
        await File.WriteAllTextAsync(jsonFilePath, jsonReportContent);
    }

    /// <summary>
    /// Chooses the setup content by workspace type; only the two handled types produce combinations
    /// and specifications.
    /// </summary>
    private CombinationsAndSpecs CreateCombinationsAndSpecs(WorkspaceType workspaceType,
        IEnumerable<SesamWindExtensionSetUpWaveWindCombination> modelWaveWindCombinations, string modelFileForUpload)
    {
        List<SesamWindExtensionSetUpWaveWindCombination> combinations;
        List<SesamWindExtensionSetUpAnalysisSpecification> specs;
        switch (workspaceType)
        {
            case WorkspaceType.FatigueHotSpotStress:
                // The project's own setup file is passed as the source that may be copied into the
                // staging folder.
                var modelDestinationPath = FileUtils.GetValidatedPathUnderRoot(input.ProjectFolderPath, input.SetupFileName);
                return CreateFlsResultsAzureTablesMetadata(modelFileForUpload, modelDestinationPath);
            case WorkspaceType.MaximumUtilization:
                Log.Info($@"Create Maximum Utilization Load Case 00000000-0000-0000-0000-000000000001 Setup File here {modelFileForUpload}");
                (combinations, specs) = CreateUlsResultsAzureTablesMetadata(modelWaveWindCombinations, input.ShallUploadMemberCheckResults, input.ShallUploadJointPunchCheckResults);
                return new CombinationsAndSpecs(combinations, specs);
            default:
                // Any other workspace type yields null.
                return null;
        }
    }

    /// <summary>
    /// Always produces the same two FLS specifications, one for beam hot spots and one for joint
    /// hot spots, each pointing to a single combination id.
    /// </summary>
    private static CombinationsAndSpecs CreateFlsResultsAzureTablesMetadata(string modelFileForUpload, string setupFilePath)
    {
        var combinations = new List<SesamWindExtensionSetUpWaveWindCombination>();
        var specs = new List<SesamWindExtensionSetUpAnalysisSpecification>
        {
            new()
            {
                Type = "FLS",
                Location = "HotspotsOnBeams",
                DesignCategory = "Sesam Wind Manager",
                DesignStandard = "N/A",
                WindCombinationIds = new SesamWindExtensionSetUpAnalysisSpecificationWindCombinationIds[] { new() { UniqueId = "00000000-0000-0000-0000-000000000000" } }
            },
            new()
            {
                Type = "FLS",
                Location = "HotspotsOnJoints",
                DesignCategory = "Sesam Wind Manager",
                DesignStandard = "N/A",
                WindCombinationIds = new SesamWindExtensionSetUpAnalysisSpecificationWindCombinationIds[] { new() { UniqueId = "00000000-0000-0000-0000-000000000003" } }
            }
        };

        // When the feature flag is set, the project's setup file is copied to the upload path and
        // the combinations list stays empty.
        if (Features.UploadAllResultsToSesamInsight)
        {
            File.Copy(setupFilePath, modelFileForUpload, true);
        }
        else
        {
            // Otherwise two "Accumulated" combinations are added whose ids match the
            // WindCombinationIds of the two specifications above.
            Log.Info($@"Create Accumulated Load Case 00000000-0000-0000-0000-000000000000 Setup File here {modelFileForUpload}");

            combinations.Add(new()
            {
                Name = "Accumulated",
                Selected = true,
                UniqueId = Guid.Parse("00000000-0000-0000-0000-000000000000").ToString()
            });
            combinations.Add(new()
            {
                Name = "Accumulated",
                Selected = true,
                UniqueId = Guid.Parse("00000000-0000-0000-0000-000000000003").ToString()
            });
        }

        return new CombinationsAndSpecs(combinations, specs);
    }

    /// <summary>
    /// Keeps the selected model combinations and, for each enabled check, adds one extra
    /// combination plus a ULS specification that refers to it by the same id.
    /// </summary>
    private static CombinationsAndSpecs CreateUlsResultsAzureTablesMetadata(IEnumerable<SesamWindExtensionSetUpWaveWindCombination> modelWaveWindCombinations, bool shallUploadMemberCheckResults, bool shallUploadJointPunchCheckResults)
    {
        var combinations = new List<SesamWindExtensionSetUpWaveWindCombination>();
        var specs = new List<SesamWindExtensionSetUpAnalysisSpecification>();
        // Unselected model combinations are left out of the setup.
        combinations.AddRange(modelWaveWindCombinations.Where(comb => comb.Selected));
        if (shallUploadMemberCheckResults)
        {
            combinations.Add(new()
            {
                Name = "Max. Member Utilization",
                Selected = true,
                UniqueId = Guid.Parse("00000000-0000-0000-0000-000000000001").ToString()
            });

            specs.Add(new()
            {
                Type = "ULS",
                Location = "Positions",
                DesignCategory = "Sesam Wind Manager",
                DesignStandard = "N/A",
                WindCombinationIds = new SesamWindExtensionSetUpAnalysisSpecificationWindCombinationIds[] { new() { UniqueId = "00000000-0000-0000-0000-000000000001" } }
            });
        }

        // Member and joint checks are independent, so zero, one or two extra entries can be added.
        if (shallUploadJointPunchCheckResults)
        {
            combinations.Add(new()
            {
                Name = "Max. Joint Utilization",
                Selected = true,
                UniqueId = Guid.Parse("00000000-0000-0000-0000-000000000002").ToString()
            });

            specs.Add(new()
            {
                Type = "ULS",
                Location = "Joints",
                DesignCategory = "Sesam Wind Manager",
                DesignStandard = "N/A",
                WindCombinationIds = new SesamWindExtensionSetUpAnalysisSpecificationWindCombinationIds[] { new() { UniqueId = "00000000-0000-0000-0000-000000000002" } }
            });
        }

        return new CombinationsAndSpecs(combinations, specs);
    }

    /// <summary>
    /// Pairs the two lists so the caller can deconstruct them into the setup file's combination and
    /// specification arrays.
    /// </summary>
    private record CombinationsAndSpecs(List<SesamWindExtensionSetUpWaveWindCombination> Combinations,
        List<SesamWindExtensionSetUpAnalysisSpecification> Specifications);
}
