/*
 * Loads the capacity models used by a ULS analysis and cross-checks them against the FEM element
 * model. A resolvePath delegate turns file names from the specification into paths.
 * LoadAndValidateBuckling loads the buckling model and writes a CSV map of panels, stiffeners and
 * elements into the working directory. LoadYield reads a yield model file or generates one from
 * JNL element-set commands. GetSelectedElementsCheckMissing compares both models' element ids with
 * the FEM ids and returns their union. Problems are logged through the shared Logger and then
 * reported by throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Sestra;
using MELVENIX.Sesam.Core.Workflow.Sestra;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.Core;
using Newtonsoft.Json;
using static MELVENIX.Sesam.Core.Workflow.Network.Logger;

namespace MELVENIX.Sesam.Core.CLI.Commands.Uls;

internal sealed class UlsModelLoader
{
    private readonly string workingDirectory;
    /// <summary>
    /// Applied to every model file name taken from the specification; the constructor rejects a
    /// null delegate.
    /// </summary>
    private readonly Func<string, string> resolvePath;

    public UlsModelLoader(string workingDirectory, Func<string, string> resolvePath)
    {
        this.workingDirectory = workingDirectory;
        this.resolvePath = resolvePath ?? throw new ArgumentNullException(nameof(resolvePath));
    }

    public SifBucklingModel LoadAndValidateBuckling(UlsAnalysisSpecification spec)
    {
        // The helper returns either a model or an error text; a null model with an empty error
        // still throws, but logs no details.
        var (model, error) = UlsCapacityModelHelper.LoadBucklingModel(resolvePath(spec.UlsModelFile));
        if (model is null)
        {
            if (!string.IsNullOrEmpty(error))
            {
                LogError($"Buckling model {spec.UlsModelFile} could not be loaded because it contained invalid or insufficient data. Detailed validation error follows:");
                LogError(error);
            }
            throw new Exception($"Invalid buckling capacity model: {spec.UlsModelFile}");
        }
        // The map is named after the model file without its directory or extension, e.g.
        // "deck.json" gives "deck_elements.csv" in the working directory.
        WriteElementMap(Path.GetFileNameWithoutExtension(spec.UlsModelFile) + "_elements.csv",
                        UlsCapacityModelHelper.GetPanelElementMapping(model));
        return model;
    }

    public SifYieldModelJson LoadYield(
        UlsAnalysisSpecification spec,
        ElementModel elementModel,
        IEnumerable<IExecutionAction> jnlCommands)
    {
        // An explicit yield model file takes precedence; the JNL commands and element model are
        // used only when YieldModelFile is null or empty.
        if (!string.IsNullOrEmpty(spec.YieldModelFile))
        {
            var yieldModelFile = resolvePath(spec.YieldModelFile);
            if (!File.Exists(yieldModelFile))
            {
                throw new FileNotFoundException($"Yield model file not found: {yieldModelFile}");
            }
            // A file whose JSON deserializes to null, such as the literal null, is turned into an
            // exception instead of being returned.
            return JsonConvert.DeserializeObject<SifYieldModelJson>(File.ReadAllText(yieldModelFile))
                ?? throw new Exception($"Failed to deserialize yield model file: {yieldModelFile}");
        }

        // Without a file, the yield model is generated from the element sets and elements that the
        // JNL commands select in the element model.
        var elementSets = ElementSetParser.GetElementSets(jnlCommands, elementModel.GetElementSets());
        return YieldModelGenerator.CreateYieldModelFromElementList(
            ElementSetParser.GetElements(jnlCommands, elementModel.GetExternalElementIds()),
            elementSets,
            elementModel);
    }

    public IEnumerable<EntSGCMn> GetBucklingModels(SifBucklingModel? capacityModels)
    {
        // A null capacity model gives an empty list, so callers can enumerate without a null
        // check.
        return capacityModels?.BucklingModels ?? new List<EntSGCMn>();
    }

    public EngineeringTolerances? GetEngineeringTolerances(SifBucklingModel? capacityModels)
    {
        // Returns null when there is no buckling model; otherwise it copies the tolerance, beta
        // and beta warning limits.
        if (capacityModels is null)
        {
            return null;
        }

        var engineeringLimitsTolerances = capacityModels.EngineeringLimitsTolerances;
        return new EngineeringTolerances(
            engineeringLimitsTolerances.Tolerance,
            engineeringLimitsTolerances.Beta,
            engineeringLimitsTolerances.BetaWarning);
    }

    /// <summary>
    /// Works on external element ids. Both models are checked and logged before a single exception
    /// is thrown, so one run reports every inconsistency.
    /// </summary>
    public IEnumerable<int> GetSelectedElementsCheckMissing(
        ElementModel elementModel,
        IEnumerable<EntSGCMn>? bucklingModels,
        SifYieldModelJson yieldModel,
        UlsAnalysisSpecification spec)
    {
        var elementIdsInFemFile = elementModel.GetExternalElementIds().ToList();
        var elementIdsInBuckling = bucklingModels == null
            ? new List<int>()
            : bucklingModels.SelectMany(m => UlsCapacityModelHelper.GetExternalElements(m)).Distinct().ToList();
        var elementIdsInYield = yieldModel.ElementSets
            .SelectMany(es => es.Elements.Select(e => e.ElementId))
            .Distinct()
            .ToList();

        // Except yields distinct ids absent from the FEM file, e.g. buckling {1,2,5} against FEM
        // {1,2,3} gives {5}.
        var missingBuckling = elementIdsInBuckling.Except(elementIdsInFemFile).ToList();
        if (missingBuckling.Any())
        {
            LogMissingElements("Buckling", spec.UlsModelFile, spec.ModelFile, missingBuckling);
        }

        var missingYield = elementIdsInYield.Except(elementIdsInFemFile).ToList();
        if (missingYield.Any())
        {
            LogMissingElements("Yield", spec.YieldModelFile, spec.ModelFile, missingYield);
        }

        if (missingBuckling.Any() || missingYield.Any())
        {
            throw new Exception($"Buckling/Yield and FEM models are inconsistent. " +
                $"The buckling or yield capacity model references one or more elements that are missing from {spec.ModelFile}.");
        }

        // For example, buckling {1,2} and yield {2,3} give {1,2,3}. The result is evaluated lazily
        // over the already materialized lists.
        return elementIdsInBuckling.Union(elementIdsInYield).Distinct();
    }

    private static void LogMissingElements(string modelKind, string modelFile, string femFile, List<int> missing)
    {
        LogError($"{modelKind} and FEM models are inconsistent.");
        WriteLine($"{modelKind} model {modelFile} references {missing.Count} elements that are missing from {femFile}.");
        WriteLine("The following elements are missing:");
        // At most 20 ids are printed, then a count of the rest; e.g. 25 missing ids print 20 ids
        // and "+ 5 more elements.".
        foreach (var elementId in missing.Take(20))
        {
            WriteLine($"{elementId}");
        }
        if (missing.Count > 20)
        {
            WriteLine($"+ {missing.Count - 20} more elements.");
        }
    }

    /// <summary>
    /// Each row holds the panel name, the stiffener name and the element ids, each preceded by a
    /// space, e.g. ids 10 and 11 give " 10 11".
    /// </summary>
    private void WriteElementMap(string elementMapFileName, IEnumerable<(EntSGCMn model, EntStiffener stiffener, List<int> elementIds)> elementMap)
    {
        using var elementMapWriter = new CsvWriter(Path.Combine(this.workingDirectory, elementMapFileName));
        elementMapWriter.WriteHeader(new List<string> { "Panel name", "Stiffener name", "Elements" });
        foreach ((var model, var stiffener, var elementIds) in elementMap)
        {
            var elementIdsString = new StringBuilder();
            foreach (var elementId in elementIds)
            {
                elementIdsString.Append($" {elementId}");
            }
            elementMapWriter.WriteRowOfStrings(new List<string>() { model.Name, stiffener.Name, elementIdsString.ToString() });
        }
    }
}
