/*
 * Wraps one FEM model and its input, execution and output folders so that unit-response runs can
 * be set up from them. The constructor reads the model once to get the super-element number and an
 * external-to-internal node number map. The Create...Context methods then pass these, with the
 * stored flags, logger and host, to pressure, nodal or line load contexts. In sequential mode
 * every context shares the execution folder; otherwise each gets a subfolder named after its
 * prefix. WADAM1.FEM in the input folder supplies the coordinate transformation, water depth and
 * gravity.
 */
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;
using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.RecTool.HydSim.Bladed;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator;

/// <summary>Analysis workspace manager for Unit Response Generation.</summary>
public class AnalysisWorkspace : IUnitResponseAnalysis
{
    private readonly ILogger logger;
    private readonly string femFilePath;
    private readonly string executionFolder;
    private readonly bool excludeTanks;
    private readonly bool formatted;
    private readonly bool isSequential;
    private readonly bool removeLoads;
    private readonly Host host;
    /// <summary>
    /// Built from GNODE cards, with Nodex as key and Nodeno as value; it turns user-given node
    /// numbers into the numbers used internally.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<int, int> externalToInternalNodeNumberMap;
    /// <summary>
    /// File-name part before "T&lt;digits&gt;.FEM". It is used to rebuild the super-element file
    /// name and is passed to every context.
    /// </summary>
    private readonly string femFilePrefix;

    public AnalysisWorkspace(ILogger logger, string femFilePath, string inputFolder, string executionFolder, string outputFolder, Host host, bool excludeTanks = false, bool formatted = false, bool isSequential = true, bool removeLoads = false)
    {
        this.logger = logger;
        this.femFilePath = femFilePath;
        InputFolder = inputFolder;
        this.executionFolder = executionFolder;
        OutputFolder = outputFolder;
        this.excludeTanks = excludeTanks;
        this.formatted = formatted;
        this.isSequential = isSequential;
        this.removeLoads = removeLoads;
        this.host = host;
        // The prefix is derived from the name alone. LoadModel opens the file and throws if it has
        // no IDENT card, so a bad model stops construction.
        femFilePrefix = GetFemFilePrefix(femFilePath);
        (SuperElementNumber, externalToInternalNodeNumberMap) = LoadModel();
    }

    public int SuperElementNumber { get; }
    public string OutputFolder { get; }

    public string InputFolder { get; }

    /// <summary>Creates an execution context for the pressure load analysis.</summary>
    /// <param name="idofId">The IDOF ID.</param>
    /// <returns>An execution context for pressure load analysis.</returns>
    public PressureLoadContext CreatePressureLoadsContext(int idofId)
    {
        // The prefix follows the IDOF id, e.g. 3 gives "RaTz", so a non-sequential run works in
        // executionFolder/RaTz.
        string prefix = GetPrefix(idofId);
        return isSequential
            ? new PressureLoadContext(InputFolder, executionFolder, prefix, SuperElementNumber, femFilePrefix, idofId, excludeTanks, removeLoads, formatted, logger, host)
            : new PressureLoadContext(InputFolder, Path.Combine(executionFolder, prefix), prefix, SuperElementNumber, femFilePrefix, idofId, excludeTanks, removeLoads, formatted, logger, host);
    }

    /// <summary>Creates an execution context for the nodal load analysis.</summary>
    /// <param name="externalNodeNumbers">The external node numbers provided by the user.</param>
    /// <param name="simaForcePath">The SIMA force path provided by the user (if any).</param>
    /// <param name="bladedPosPath">The POS results path from Bladed (if any).</param>
    /// <param name="crossSectionTypes">The cross-section types provided by the user (if any).</param>
    /// <returns>An execution context for nodal load analysis.</returns>
    public (NodalLoadContext, Transformation3D?) CreateNodalLoadsContext(int[] externalNodeNumbers, string? simaForcePath = null, string? bladedPosPath = null, int[]? crossSectionTypes = null)
    {
        var internalNodeNumbers = Array.Empty<int>();
        var nodeIdsFromSimaForce = Array.Empty<int>();
        var nodeIdsFromBeamCrossSections = Array.Empty<int>();
        // A null or empty array skips mapping and leaves the user contribution empty.
        if (externalNodeNumbers?.Length > 0)
        {
            // A number missing from the map makes the dictionary indexer throw; that error is
            // replaced by one ApplicationException for the whole list.
            try
            {
                internalNodeNumbers = externalNodeNumbers.Select((nodeNumber) => externalToInternalNodeNumberMap[nodeNumber]).ToArray();
            }
            catch (System.Exception)
            {
                throw new System.ApplicationException("One or more external node numbers do not exist in the model.");
            }
        }

        var wadamReader = new WadamTransformation3dReader(Path.Combine(InputFolder, "WADAM1.FEM"));
        var globalModelTransformation3D = wadamReader.ReadTransformation3D();
        // Both the SIMA and POS readers below need this transformation, so a missing one stops the
        // method here.
        if (globalModelTransformation3D == null)
        {
            throw new System.Exception($"Unable to read global model coordinate system from {Path.GetFileName("WADAM1.FEM")} input file.");
        }

        if (simaForcePath != null)
        {
            // Beam node ids are resolved against the super-element file named from prefix and
            // number, e.g. prefix "Model" and number 1 give "ModelT1.FEM".
            var nodeIdReaderFromSimaForce = new SimaForceNodeIdReader(simaForcePath, Path.Combine(InputFolder, $"{femFilePrefix}T{SuperElementNumber}.FEM"), logger, globalModelTransformation3D.Value);
            nodeIdsFromSimaForce = [.. nodeIdReaderFromSimaForce.ReadInternalNodeIdFromBeams()];
        }
        if (bladedPosPath != null)
        {
            var loads = PosParser.ParseFile(bladedPosPath).Item1;
            // Only the tower-load and mooring entries of the POS result are located.
            var posForcesFromRun = loads[ForcesFromRun.TOWER_LOADS_POS].Concat(loads[ForcesFromRun.MOORINGS_POS]).ToList();

            var locator = new NodeNumberLocator(femFilePath, globalModelTransformation3D.Value, true);
            // Each entry's first three items go to the locator, which returns an internal node
            // number; the ids are logged in their external form.
            var nodesIdsFromBladedPos = posForcesFromRun.Select(p => locator.GetNodeNumberInternal(p.Item1, p.Item2, p.Item3));
            logger.LogInformation("Node ids detected on {file} are {nodeIds}", bladedPosPath, string.Join(",", locator.GetExtIds(nodesIdsFromBladedPos.ToList())));
            // The POS ids are stored in the same array as the SIMA ids, so when both paths are
            // given the POS-derived ids replace the SIMA ones.
            nodeIdsFromSimaForce = [.. nodesIdsFromBladedPos];
        }
        if (crossSectionTypes?.Length > 0)
        {
            var reader = new ElementsReader(new ElementsReaderContext(crossSectionTypes, femFilePath));
            nodeIdsFromBeamCrossSections = reader.GetOrderedBeamInternalNodesIdsByCrossSectionTypes();
        }

        // The set merges the three sources and drops duplicates, and sorting fixes the order. For
        // example, {5,3}, {3,8} and {} give [3,5,8].
        var nodeIdSet = new System.Collections.Generic.HashSet<int>(internalNodeNumbers);
        nodeIdSet.UnionWith(nodeIdsFromSimaForce);
        nodeIdSet.UnionWith(nodeIdsFromBeamCrossSections);
        var nodeIds = nodeIdSet.ToArray();
        Array.Sort(nodeIds);
        NodalLoadContext context = isSequential
            ? new NodalLoadContext(InputFolder, executionFolder, "UnitNodal", SuperElementNumber, femFilePrefix, nodeIds, removeLoads, formatted, logger, host)
            : new NodalLoadContext(InputFolder, Path.Combine(executionFolder, "UnitNodal"), "UnitNodal", SuperElementNumber, femFilePrefix, nodeIds, removeLoads, formatted, logger, host);
        return (context, globalModelTransformation3D);
    }

    public LineLoadsContext CreateLineLoadsContext(int[] crossSectionTypes)
    {

        // Same folder rule as the other contexts, using the fixed subfolder "UnitLine".
        string realExecutionFolder = isSequential ? executionFolder : Path.Combine(executionFolder, "UnitLine");

        return new LineLoadsContext(
           InputFolder,
           realExecutionFolder,
           "UnitLine",
           SuperElementNumber, femFilePrefix, crossSectionTypes, femFilePath, removeLoads, formatted, logger, host);
    }

    /// <summary>Read the water depth and gravity from the WADAM settings section.</summary>
    public (double waterDepth, double gravity)? ReadWaterDepthAndGravity()
    {
        WadamWaterDepthAndGravityReader wadamReader = new(Path.Combine(InputFolder, "WADAM1.FEM"));
        return wadamReader.ReadWaterDepthAndGravity();
    }

    /// <summary>Read the coordinate system transformation from the WADAM settings section.</summary>
    public Transformation3D? ReadCoordinateSystemTransformation()
    {
        WadamTransformation3dReader wadamReader = new(Path.Combine(InputFolder, "WADAM1.FEM"));
        return wadamReader.ReadTransformation3D();
    }

    /// <summary>
    /// IDOF ids 1 to 6 map to the six radiation prefixes, and any other value or null gives "Di".
    /// For example, 4 gives "RaRx" and 7 gives "Di".
    /// </summary>
    public static string GetPrefix(int? i = null)
    {
        return i.HasValue ? i.Value switch
        {
            1 => "RaTx",
            2 => "RaTy",
            3 => "RaTz",
            4 => "RaRx",
            5 => "RaRy",
            6 => "RaRz",
            _ => "Di",
        } : "Di";
    }
    
    /// <summary>
    /// Equals the first two characters of every radiation prefix returned by GetPrefix.
    /// </summary>
    public const string RadiationPrefix = "Ra";

    /// <summary>
    /// The reader is disposed when the method ends. Card names are passed padded to eight
    /// characters.
    /// </summary>
    private (int, System.Collections.Generic.Dictionary<int, int>) LoadModel()
    {
        using var reader = SesamDataFactory.CreateReader(Path.GetTempPath(), femFilePath);
        reader.CreateModel();
        Ident[] identCards = reader.ReadAllCards("IDENT   ").Select(card => new Ident(card.Data, true)).ToArray();
        if (identCards.Length == 0) { throw new System.ApplicationException("IDENT    could not be found on " + femFilePath + "."); }
        // Only the first IDENT card's Selmod becomes the super-element number.
        var selectedSelmod = identCards.First().Selmod;

        // ToDictionary throws if two GNODE cards share a Nodex.
        var nodesLookup = reader.ReadAllCards("GNODE   ").Select(card => new Gnode(card.Data, false)).ToDictionary(key => key.Nodex, value => value.Nodeno);

        return (selectedSelmod, nodesLookup);
    }

    public static string GetFemFilePrefix(string femFilePath)
    {
        // Null, empty and non-matching names all give an empty prefix.
        if (string.IsNullOrEmpty(femFilePath)) return string.Empty;
        // The lazy prefix stops at the first T followed only by digits and ".FEM", and IgnoreCase
        // also accepts a lowercase t or extension. For example, "ModelT1.FEM" gives "Model",
        // "T3.fem" gives "", and "Model.FEM" does not match.
        var pattern = new Regex(@"^(?<prefix>.*?)T\d+\.(?i)FEM$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        var match = pattern.Match(Path.GetFileName(femFilePath));
        if (!match.Success)
            return string.Empty;

        return match.Groups["prefix"].Value;
    }
}
