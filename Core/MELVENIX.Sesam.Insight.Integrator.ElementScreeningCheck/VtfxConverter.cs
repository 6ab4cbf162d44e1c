using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.Vtfx;
using MELVENIX.Sesam.Vtfx.Core;
using MELVENIX.Sesam.Vtfx.Interfaces;
using MELVENIX.Sesam.Results.Floating.Helpers;
using MELVENIX.Sesam.Wind.DamageResults.Floating;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Insight.Integrator.ElementScreeningCheck
{
    /// <summary>
    /// Converts the element screening results to the VTFx model format.
    /// </summary>
    /// <param name="configuration">The configuration for the VTFx conversion process.</param>
    public sealed class VtfxConverter(VtfxConverterConfiguration? configuration = null)
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        /// <summary>
        /// Read once when the type is first used; an empty value is passed on to the VTFx model as
        /// no key.
        /// </summary>
        internal static readonly string CeetronLicenseKey = GetBakedLicenseKey();
        
        private readonly VtfxConverterConfiguration configuration = configuration ?? new VtfxConverterConfiguration();

        private VtfxInput? vtfxInput;

        /// <summary>
        /// An assembly metadata entry takes precedence over the CEETRON_LICENSE_KEY environment
        /// variable; if neither is set, the result is an empty string.
        /// </summary>
        private static string GetBakedLicenseKey()
        {
            var attr = typeof(VtfxConverter).Assembly
                .GetCustomAttributes<AssemblyMetadataAttribute>()
                .FirstOrDefault(a => a.Key == "CeetronLicenseKey.Obfuscated");
            
            if (!string.IsNullOrEmpty(attr?.Value))
                return Deobfuscate(attr.Value);
            
            return Environment.GetEnvironmentVariable("CEETRON_LICENSE_KEY") ?? string.Empty;
        }

        /// <summary>
        /// Base64-decodes the value, XORs each byte with a 16-byte key that repeats by index modulo
        /// 16, and reads the result as UTF-8. A value that is not valid Base64 throws here, inside
        /// the static initializer.
        /// </summary>
        private static string Deobfuscate(string base64)
        {
            var data = Convert.FromBase64String(base64);
            var key = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                   0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            for (var i = 0; i < data.Length; i++)
                data[i] ^= key[i % key.Length];
            return System.Text.Encoding.UTF8.GetString(data);
        }

        /// <summary>
        /// Creates the VTFx model.
        /// </summary>
        /// <param name="inputParameters">The input parameters for the VTFx conversion.</param>
        /// <returns>A tuple indicating the success of the operation and an optional error message.</returns>
        public (bool Success, string Message) CreateVtfxModel(VtfxInput inputParameters)
        {
            // Common checks run first, so a missing path or name is reported before any
            // result-related message.
            var inputValidation = ValidateCommonConversionInput(inputParameters);
            if (!inputValidation.Success) return inputValidation;

            var resultsValidation = ValidateScreeningResultsInput(inputParameters);
            if (!resultsValidation.Success) return resultsValidation;

            // The method group binds to this instance, and the callback reads vtfxInput, which
            // CreateVtfx sets before invoking it.
            return CreateVtfx(inputParameters, WithElementScreeningResults);
        }

        /// <summary>
        /// Creates the mesh data within the VTFx model.
        /// </summary>
        /// <param name="inputParameters">The input parameters for the VTFx conversion.</param>
        /// <returns>A tuple indicating the success of the operation and an optional error message.</returns>
        public (bool Success, string Message) CreateMesh(VtfxInput inputParameters)
        {
            var inputValidation = ValidateCommonConversionInput(inputParameters);
            if (!inputValidation.Success) return inputValidation;
            
            // Mesh-only output skips the results checks, so empty damage results are accepted
            // here.
            return CreateVtfx(inputParameters, WithOnlyMesh);
        }

        private (bool Success, string Message) ValidateCommonConversionInput(VtfxInput inputParameters)
        {
            if (inputParameters == null) return (false, "Conversion inputParameters are invalid!");
            if (string.IsNullOrWhiteSpace(inputParameters.ModelName))
                return (false, "Model name is required!");
            if (string.IsNullOrWhiteSpace(inputParameters.InputFemFullPath))
                return (false, "FEM file path is required!");
            // Only the input file must exist; the output path is checked for non-blank text alone.
            if (!File.Exists(inputParameters.InputFemFullPath))
                return (false, "Input FEM model file does not exist.");
            if (string.IsNullOrWhiteSpace(inputParameters.OutputVtfxFullPath))
                return (false, "VTFx output path is required!");

            return (true, string.Empty);
        }

        private (bool Success, string Message) ValidateScreeningResultsInput(VtfxInput inputParameters)
        {
            // Rejects both a null list and an empty one, because an empty list would produce
            // result sets with no element values.
            if (inputParameters.AccumulatedDamageResults == null || !inputParameters.AccumulatedDamageResults.Any())
                return (false, "No results to include into VTFx file.");

            if (string.IsNullOrWhiteSpace(inputParameters.FlsSettingsDescription))
                return (false, "Description of FLS analysis setup was not provided.");

            return (true, string.Empty);
        }
        
        private (bool Success, string Message) CreateVtfx(VtfxInput inputParameters,
            Action<IVtfxModel> insertingDataStructuresMethod)
        {
            try
            {
                // Stored in a field for the insertion callbacks, so one instance should not run
                // two conversions at once.
                vtfxInput = inputParameters;
                // Any existing package at the output path is removed before writing starts.
                if (File.Exists(inputParameters.OutputVtfxFullPath))
                    File.Delete(inputParameters.OutputVtfxFullPath);

                // The reader gets a fresh random folder under the system temp path, so concurrent
                // conversions do not share working files.
                var tempFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(tempFolder);

                // The model (which writes the file) and the reader (which holds scratch files in the
                // folder) are disposed at the end of this block, before the folder is cleaned up.
                {
                using var sifReader = SesamDataFactory.CreateReader(tempFolder, inputParameters.InputFemFullPath);
                var readResult = sifReader.CreateModel();
                // Any nonzero code counts as failure and is reported through the catch below.
                if (readResult != 0)
                    throw new Exception($"Failed to create/read FEM model. Result code: {readResult}");

                var modelSetup = new ModelSetup
                {
                    SifModel = sifReader,
                    ModelName = vtfxInput.ModelName
                };
                var fileSettings = new FileSettings
                {
                    Binary = configuration.IsBinaryPackage,
                    ApplicationName = configuration.ApplicationName,
                    Description = vtfxInput.TreeViewDescription,
                    Name = vtfxInput.OutputVtfxFullPath
                };

                using var vtfxModel = new VtfxModel(modelSetup, fileSettings, null, null, CeetronLicenseKey);
                
                // A missing key does not stop the conversion; the package is only marked as
                // demo-licensed.
                Log.Info(string.IsNullOrEmpty(CeetronLicenseKey) 
                    ? "Ceetron license key not found. VTFx model will be marked as 'Demo Licence'." 
                    : "Ceetron license key found and applied.");

                insertingDataStructuresMethod(vtfxModel);
                }
                // Cleanup runs only on success. If an exception is thrown, the temp folder is left
                // behind.
                SafelyCleanSifReaderTempFolder(tempFolder);

                return (true, string.Empty);
            }
            catch (Exception ex)
            {
                // The text returned by Log.Debug is what the caller receives as the error message.
                var message = Log.Debug(ex);
                Log.Error(message);
                return (false, message);
            }
        }
        
        /// <summary>
        /// Cleanup failures are logged as warnings and never fail the conversion.
        /// </summary>
        private static void SafelyCleanSifReaderTempFolder(string tempFolder)
        {
            try
            {
                if (Directory.Exists(tempFolder)) Directory.Delete(tempFolder, true);
            }
            catch (Exception ex)
            {
                Log.Warn($"Unable to clean temp folder {tempFolder}. Error message: ", ex);
            }
        }

        private void WithOnlyMesh(IVtfxModel vtfxModel)
        {
            // The description comes from FlsSettingsDescription, which is not validated on the
            // mesh-only path and may be null.
            vtfxModel.DefineMeshCase($"Mesh {vtfxInput.ModelName}", vtfxInput.FlsSettingsDescription, null, "Mesh only", null);
        }
        
        private void WithElementScreeningResults(IVtfxModel vtfxModel)
        {
            // If TreeViewDescription was set to null, an empty string is used as the case name.
            var case1 = vtfxModel.DefineCaseWithResults(vtfxInput.TreeViewDescription ?? "", vtfxInput.FlsSettingsDescription, vtfxInput.InternalStateLabel);

            var resultSeries = ConstructResultSeries(vtfxInput.AccumulatedDamageResults);

            vtfxModel.AppendResultSets(case1.CaseId, resultSeries);
        }

        /// <summary>
        /// Produces one value per element in each series: the highest damage on each plate side,
        /// plus the larger of the two. Example: for +Z damages 0.2 and 0.5 and a -Z damage of 0.3,
        /// +Z gets 0.5, -Z gets 0.3 and Max gets 0.5.
        /// </summary>
        private static List<VtfxResultSet> ConstructResultSeries(IEnumerable<FatigueDamageResultModel> fatigueResults)
        {
            var damageMaxVtfxValues = new VtfxScalarState();
            var damagePositiveZVtfxValues = new VtfxScalarState();
            var damageNegativeZVtfxValues = new VtfxScalarState();
            
            foreach (var result in fatigueResults.GroupBy(r => r.ElementId))
            {
                // Rows whose PlateSide matches neither side name are ignored, and an element with
                // only such rows appears in no series.
                var positiveSideResult = result.Where(r => r.PlateSide == CheckpointSideHelper.GetFatigueCheckPointSideName(SesamFatigueCheckPointSide.Positive)).MaxBy(r => r.Damage);
                var negativeSideResult = result.Where(r => r.PlateSide == CheckpointSideHelper.GetFatigueCheckPointSideName(SesamFatigueCheckPointSide.Negative)).MaxBy(r => r.Damage);

                if (positiveSideResult!=null)
                    damagePositiveZVtfxValues.AppendElementResult(positiveSideResult.ElementId, positiveSideResult.Damage);
                if (negativeSideResult!=null)
                    damageNegativeZVtfxValues.AppendElementResult(negativeSideResult.ElementId, negativeSideResult.Damage);

                // When one side is missing it is counted as 0.0, so Max equals the side that is
                // present. This assumes damage values are not negative.
                if (positiveSideResult!=null || negativeSideResult!=null)
                    damageMaxVtfxValues.AppendElementResult(positiveSideResult?.ElementId ?? negativeSideResult!.ElementId, Math.Max(positiveSideResult?.Damage??0.0, negativeSideResult?.Damage ?? 0.0));
            }
            
            // 3 result series with results for mesh without results
            return [
                new VtfxResultSet
                {
                    // The series names are the labels shown in the post-processor.
                    Name = "Max Damage",
                    StatesWithResults = new List<IVtfxScalarState>
                    {
                        damageMaxVtfxValues
                    }
                },
                new VtfxResultSet
                {
                    Name = "+Z-side Damage",
                    StatesWithResults = new List<IVtfxScalarState>
                    {
                        damagePositiveZVtfxValues
                    }
                },
                new VtfxResultSet
                {
                    Name = "-Z-side Damage",
                    StatesWithResults = new List<IVtfxScalarState>
                    {
                        damageNegativeZVtfxValues
                    }
                }
            ];
        }
    }

    /// <summary>
    /// Represents the configuration for the VTFx conversion process in the Element Screening Check workflow.
    /// </summary>
    /// <remarks>
    /// The <c>VtfxConverterConfiguration</c> class encapsulates the settings necessary for converting element screening results into VTFx format.
    /// </remarks>
    public record VtfxConverterConfiguration
    {
        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        public string ApplicationName => "Sesam Wind Manager";

        /// <summary>
        /// Gets a value indicating whether the package is in binary format (`true`) or ASCII format (`false`).
        /// Immutable (init-only).
        /// </summary>
        public bool IsBinaryPackage { get; init; } = true;

        /// <summary>
        /// Gets the description of the model.
        /// </summary>
        public string ModelDescription => "ElementScreening";
    }

    /// <summary>
    /// Represents the new fatigue results after running the MELVENIX calculator
    /// and its processing to the format to visualize in VTFx file.
    /// </summary>
    public record VtfxInput
    {
        /// <summary>
        /// Gets the file path for submitted FEM model. Immutable (init-only).
        /// </summary>
        public string? InputFemFullPath { get; init; }
        
        /// <summary>
        /// Gets the file path for converted VTFx package. Immutable (init-only).
        /// </summary>
        public string? OutputVtfxFullPath { get; init; }

        /// <summary>
        /// Gets the model name. Immutable (init-only).
        /// </summary>
        public string? ModelName { get; init; }

        /// <summary>
        /// Gets the accumulated fatigue damage results from
        /// the MELVENIX calculator. Immutable (init-only).
        /// </summary>
        public IList<FatigueDamageResultModel>? AccumulatedDamageResults { get; init; }

        /// <summary>
        /// Gets the description of the FLS analysis setup. Immutable (init-only).
        /// </summary>
        public string? FlsSettingsDescription { get; init; }

        /// <summary>
        /// Gets the description for the top level of the "Load cases" tree item in the post-processor. Immutable (init-only).
        /// </summary>
        public string? TreeViewDescription { get; init; } = "Screening Fatigue";

        /// <summary>
        /// Gets the Name field of the internal state. Immutable (init-only).
        /// </summary>
        public string? InternalStateLabel { get; init; } = "Element Damage";
    }
}
