/*
 * Builds an accumulation input from the wind setup model and the report type, serializes it to
 * indented JSON, and writes it to a time-stamped file under the project folder. It resolves the
 * capacity file and the output file against projectPath through
 * FileUtils.GetValidatedPathUnderRoot. It returns the written path, or null if the file is not
 * found after writing.
 */
using MELVENIX.Sesam.Results.Floating.Accumulation;
using MELVENIX.Sesam.Results.Floating.Core;
using System;
using System.IO;
using SesamWindModel;
using MELVENIX.Sesam.Wind.Helpers.File;
using System.Text.Json;

namespace MELVENIX.Sesam.Wind.DamageResults.Floating
{

    public static class AccumulationInputExporter
    {
        public static string ExportSwimModelToAccumulationInput(
            string projectPath,
            SesamWindExtensionSetUp swimModel,
            FloatingFlsReportType floatingFlsReportType,
            Func<SesamWindExtensionSetUpWaveWindCombination, string> getLoadCaseResultFilePath)
        {
            // The capacity file is the screening model file named in the project settings,
            // resolved relative to projectPath before conversion.
            var accumulationInput = AccumulationInputConverter.ConvertFromSWiMModel(
                swimModel,
                floatingFlsReportType,
                getLoadCaseResultFilePath,
                capacityFilePath: FileUtils.GetValidatedPathUnderRoot(projectPath, swimModel.ProjectSettings.SesamCoreScreeningModelFile));

            var jsonSerializerOptions = new JsonSerializerOptions()
            {
                WriteIndented = true,
            };
            var json = JsonSerializer.Serialize(accumulationInput, jsonSerializerOptions);

            // The name carries the report type and local time to the second. Two exports of the
            // same type within one second get the same name, and File.WriteAllText replaces the
            // earlier file.
            var outputPath = FileUtils.GetValidatedPathUnderRoot(
                projectPath,
                $"accumulation-input-{floatingFlsReportType}-{DateTime.Now:yyyyMMdd-HHmmss}.json");

            File.WriteAllText(outputPath, json);

            if (File.Exists(outputPath))
            {
                return outputPath;
            }

            return null;
        }
    }
}
