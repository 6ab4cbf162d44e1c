using System.Globalization;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Assign;
using MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;
using MELVENIX.Sesam.Core.FatigueAnalysis.Helpers;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementNodeMappingCommon;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.Sif.Json;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

/// <summary>
/// Factory-based helpers for creating weld normal lines for screening elements.
///
/// Weld normal lines are instantiated via a pure factory and handed to the caller's dictionary
/// of element ID -> WNL.
/// </summary>
public static class ScreeningWeldNormalLineHelper
{
    /// <summary>
    /// Default over-stress search sector angle (degrees).
    /// </summary>
    public const double DefaultSectorAngleDegrees = 45.0;
    
    /// <summary>
    /// Default sector angle (degrees) for MaximumPrincipalStress screening.
    /// </summary>
    internal const double MaxPrincipalStressDefaultSectorAngleDegrees = 22.5;

    /// <summary>
    /// Creates a weld normal line from the weld normal line vector of a screening element.
    ///
    /// Returns null when weld normal lines are not used, when the element screening method
    /// is not PipeLongitudinal, or when the element carries no weld normal line vector.
    /// </summary>
    public static IWeldNormalLine CreateFromScreeningElement(SifScreeningElementJson element, SesamFatigueSectorMethod sectorMethod = SesamFatigueSectorMethod.SesamFatigueSemiCircle, SesamFatigueCheckPointElementMethod elementScreeningMethod = SesamFatigueCheckPointElementMethod.Undefined, bool useWeldNormalLine = true, double sectorAngleDegrees = DefaultSectorAngleDegrees)
    {
        // Users can switch off weld normal line usage.
        if (!useWeldNormalLine)
        {
            // Switching weld normal lines off wins over every other argument, so no line is built
            // for any element.
            return null;
        }

        // Only handle PipeLongitudinal screening.
        if (elementScreeningMethod != SesamFatigueCheckPointElementMethod.PipeLongitudinal)
        {
            // sectorMethod is not read anywhere here; only the element screening method decides
            // whether a line is built.
            return null;
        }

        // Need the WNL vector from screening.json.
        if (element?.WeldNormalLine?.Vector == null)
        {
            // A null element, or one without a weld normal line or vector, yields no entry rather
            // than an exception.
            return null;
        }

        // The vector is passed as given; nothing here normalises it or rejects a zero length.
        var vector = new[] { element.WeldNormalLine.Vector.X, element.WeldNormalLine.Vector.Y, element.WeldNormalLine.Vector.Z };
        // The factory receives half of the given sector angle.
        var wnl = WeldNormalLineFactory.Create(
            "WNL" + element.Element.ToString(CultureInfo.InvariantCulture),
            sectorAngleDegrees / 2.0,
            vector);
        // The name is "WNL" plus the element number written with the invariant culture, so element
        // 17 gives "WNL17".
        return wnl;
    }

    /// <summary>
    /// Builds element number to weld normal line for all screening elements that produce one.
    /// Elements returning null are left out, and a null model gives an empty dictionary.
    /// </summary>
    public static Dictionary<int, IWeldNormalLine> BuildDictionary(SifScreeningModelJson screeningModel, SesamFatigueSectorMethod sectorMethod = SesamFatigueSectorMethod.SesamFatigueSemiCircle, SesamFatigueCheckPointElementMethod elementScreeningMethod = SesamFatigueCheckPointElementMethod.Undefined, bool useWeldNormalLine = true, double sectorAngleDegrees = DefaultSectorAngleDegrees)
    {
        var dict = new Dictionary<int, IWeldNormalLine>();

        if (screeningModel?.ScreeningElements == null)
        {
            return dict;
        }

        foreach (var element in screeningModel.ScreeningElements)
        {
            var wnl = CreateFromScreeningElement(element, sectorMethod, elementScreeningMethod, useWeldNormalLine, sectorAngleDegrees);
            if (wnl != null)
            {
                // When an element number occurs more than once, the later screening element
                // overwrites the earlier one.
                dict[element.Element] = wnl;
            }
        }

        return dict;
    }

    /// <summary>
    /// Apply JNL-derived weld normal line assignments on top of a dictionary built from screening.json.
    /// JNL-based assignments (ASSIGN WELD-NORMAL-LINE-TO-ELEMENT) override the geometric screening WNL
    /// for the same element.
    ///
    /// This performs all JNL lookup logic internally: builds an ElementMapper from the JNL assignments,
    /// resolves each given element via that mapper, and overwrites the corresponding WNL in the
    /// dictionary when a WNL is assigned.
    /// </summary>
    /// <param name="dictionary">
    /// Dictionary to augment. Typically produced by <see cref="BuildDictionary"/>.
    /// </param>
    /// <param name="definitions">
    /// JNL WNL definitions: WNL NAME -> CREATE WELD-NORMAL-LINE definition.
    /// </param>
    /// <param name="assignments">
    /// JNL ASSIGN WELD-NORMAL-LINE-TO-ELEMENT assignments in element/element-set/default form.
    /// </param>
    /// <param name="sectorAngleDegrees">
    /// Full angular extent of the over-stress sweep; the created WNL receives half of it.
    /// </param>
    /// <param name="elementIds">
    /// Element IDs whose WNL should be overridden by the assignments.
    /// Typically the element IDs from a screening model built from screening.json.
    /// </param>
    /// <param name="elementSets">
    /// Element sets that may be referenced by SET-BASED assignments.
    /// </param>
    public static void OverlayJnlAssignments(
        Dictionary<int, IWeldNormalLine> dictionary,
        IReadOnlyDictionary<string, WeldNormalLineDefinitionDirective> definitions,
        IReadOnlyList<Assignment<string>> assignments,
        double sectorAngleDegrees,
        IEnumerable<int> elementIds,
        IElementSets elementSets = null)
    {
        // A null or empty assignment list leaves the dictionary unchanged and skips building the
        // mapper.
        if (assignments == null || assignments.Count == 0)
        {
            return;
        }

        // Build a fresh ElementMapper<string> from the caller-provided element sets and assignments.
        var mapper = new ElementMapper<string>(elementSets);
        // Within one call, later element, set or default assignments replace earlier ones of the
        // same kind, since the mapper stores them by key.
        mapper.AssignObjects(assignments);

        // Override the WNL for every given element which has a JNL assignment.
        foreach (var elementId in elementIds)
        {
            // The mapper is called with the ids as given, so elementIds must be in the same id
            // space that elementSets uses for FindElementSets.
            var wnlName = mapper.FindAssignedObjectForElement(elementId);
            if (string.IsNullOrEmpty(wnlName))
            {
                // Elements with no assignment, or an empty name, keep whatever line the screening
                // data gave them.
                continue;
            }

            // An unknown name fails the whole overlay. Entries already replaced for earlier
            // elements stay replaced in the caller's dictionary.
            if (!definitions.TryGetValue(wnlName, out var def))
            {
                throw new InvalidOperationException(
                    $"ASSIGN WELD-NORMAL-LINE-TO-ELEMENT references WNL name '{wnlName}' " +
                    $"which was not defined by any CREATE WELD-NORMAL-LINE command. " +
                    $"Available WNL names: [{string.Join(", ", definitions.Keys)}].");
            }

            // A definition without point coordinates gives null, and the existing entry is then
            // kept rather than removed.
            var wnl = CreateFromDefinition(def, sectorAngleDegrees);
            if (wnl != null)
            {
                dictionary[elementId] = wnl;
            }
        }
    }

    /// <summary>
    /// Apply JNL-derived weld normal line assignments scoped to an element screening checkpoint set.
    /// For a SINGLE-ELEMENT selection, every element of the screening model is assigned the WNL.
    /// For other selections, only elements whose checkpoint id is in the checkpoint set receive the WNL;
    /// when the set expands to no restriction, every element of the screening model receives it.
    /// </summary>
    /// <param name="dictionary">
    /// Dictionary to augment. Typically produced by <see cref="BuildDictionary"/>.
    /// </param>
    /// <param name="definitions">
    /// JNL WNL definitions: WNL NAME -> CREATE WELD-NORMAL-LINE definition.
    /// </param>
    /// <param name="checkpointSetDefinitions">
    /// JNL checkpoint set definitions: checkpoint set name -> tokenised checkpoint ids.
    /// SINGLE-ELEMENT assignments ignore this argument.
    /// </param>
    /// <param name="assignments">
    /// JNL ASSIGN WELD-NORMAL-LINE-TO-ELEMENT-SCREENING-CHECKPOINT-SET assignments.
    /// </param>
    /// <param name="sectorAngleDegrees">
    /// Full angular extent of the over-stress sweep; the created WNL receives half of it.
    /// </param>
    /// <param name="screeningModel">
    /// Screening model used to resolve checkpoint-set membership to matching elements.
    /// </param>
    public static void OverlayCheckpointSetAssignments(
        Dictionary<int, IWeldNormalLine> dictionary,
        IReadOnlyDictionary<string, WeldNormalLineDefinitionDirective> definitions,
        IReadOnlyDictionary<string, ElementScreeningCheckpointSetDefinitionDirective> checkpointSetDefinitions,
        IReadOnlyList<WeldNormalLineToCheckpointSetDirective> assignments,
        double sectorAngleDegrees,
        SifScreeningModelJson screeningModel)
    {
        // A null or empty assignment list leaves the dictionary unchanged.
        if (assignments == null || assignments.Count == 0)
        {
            return;
        }

        if (screeningModel?.ScreeningElements == null)
        {
            return;
        }

        foreach (var assignment in assignments)
        {
            // Assignments run in list order, so an element matched by several assignments ends up
            // with the line from the last one.
            if (!definitions.TryGetValue(assignment.WnlName, out var def))
            {
                throw new InvalidOperationException(
                    $"ASSIGN WELD-NORMAL-LINE-TO-ELEMENT-SCREENING-CHECKPOINT-SET references WNL name '{assignment.WnlName}' " +
                    $"which was not defined by any CREATE WELD-NORMAL-LINE command. " +
                    $"Available WNL names: [{string.Join(", ", definitions.Keys)}].");
            }

            var wnl = CreateFromDefinition(def, sectorAngleDegrees);
            if (wnl == null)
            {
                // A definition without coordinates skips this assignment entirely, even for
                // SINGLE-ELEMENT selections.
                continue;
            }

            IEnumerable<int> matchingElements;
            if (assignment.Selection == WeldNormalLineToCheckpointSetSelection.Default)
            {
                // SINGLE-ELEMENT reaches every screening element and never consults the checkpoint
                // set definitions.
                matchingElements = screeningModel.ScreeningElements.Select(e => e.Element).Distinct();
            }
            else
            {
                if (!checkpointSetDefinitions.TryGetValue(assignment.CheckpointSetName, out var setDef))
                {
                    throw new InvalidOperationException(
                        $"ASSIGN WELD-NORMAL-LINE-TO-ELEMENT-SCREENING-CHECKPOINT-SET references checkpoint set '{assignment.CheckpointSetName}' " +
                        $"which was not defined by any CREATE ELEMENT-SCREENING-CHECKPOINT-SET command. " +
                        $"Available checkpoint set names: [{string.Join(", ", checkpointSetDefinitions.Keys)}].");
                }
                // A null result from the expander means no restriction, and every screening
                // element is then matched.
                var checkpointIds = CheckpointSetTokenExpander.Expand(setDef.CheckpointIdTokens);

                matchingElements = checkpointIds == null
                    ? screeningModel.ScreeningElements.Select(e => e.Element).Distinct()
                    : screeningModel.ScreeningElements
                        .Where(e => checkpointIds.Contains(e.CheckPointId))
                        .Select(e => e.Element)
                        .Distinct();
            }

            foreach (var elementId in matchingElements)
            {
                // The same line instance is shared by all matched elements rather than created
                // once per element.
                dictionary[elementId] = wnl;
            }
        }
    }

    /// <summary>
    /// Returns null when X1 is absent. When X1 is present, the other five coordinates must also be
    /// set, otherwise .Value throws.
    /// </summary>
    internal static IWeldNormalLine CreateFromDefinition(WeldNormalLineDefinitionDirective definition, double sectorAngleDegrees)
    {
        if (definition.X1.HasValue)
        {
            // The direction runs from point 1 to point 2. For (0,0,0) to (1,0,2), the vector is
            // (1,0,2).
            var dx = definition.X2.Value - definition.X1.Value;
            var dy = definition.Y2.Value - definition.Y1.Value;
            var dz = definition.Z2.Value - definition.Z1.Value;
            var vector = new[] { dx, dy, dz };
            // The factory receives half of the given sector angle.
            return WeldNormalLineFactory.Create(
                definition.Name,
                sectorAngleDegrees / 2.0,
                vector);
        }
        // Callers treat null as "no override" and keep the existing entry.
        return null;
    }
}
