/*
 * Writes one SIF model into a VTFx database and attaches post-processing cases and extra result
 * sets to it. AddModel writes the blocks in a fixed order: nodes, elements, sets, geometry, then
 * optional results, and it adds a default state when no results were written. AddCase can first
 * add a model and then prepares a case on a database. AppendResultSets adds externally computed
 * per-element scalar results. One DatabaseManager and one PropertiesWriter are shared by all of
 * these; the StateManager is created on the first AddModel and is needed by Dispose.
 */
using Ceetron.CeetronEnvision;
using Ceetron.CeetronEnvision.VTFx;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.IO;
using MELVENIX.Sesam.Vtfx.Core;
using MELVENIX.Sesam.Vtfx.Interfaces;
using MELVENIX.Sesam.Vtfx.Model;
using MELVENIX.Sesam.Vtfx.Writer;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using File = Ceetron.CeetronEnvision.VTFx.File;

namespace MELVENIX.Sesam.Vtfx.Writers;

/// <summary>
/// Class responsible for writing model to the vtfx file.
/// </summary>
internal class ModelWriter
{
    private readonly ILogger logger;
    private readonly DatabaseManager databaseManager;
    /// <summary>
    /// Created lazily by the first AddModel call and reused for every later model, so all models
    /// share one state manager.
    /// </summary>
    private StateManager? stateManager;
    public static readonly bool IsSifData;
    /// <summary>
    /// Collects the result definitions made by AppendResults; it is handed to the database manager
    /// in Dispose.
    /// </summary>
    private readonly HashSet<ResultsDefinition> resultsBlocks = new();
    private readonly PropertiesWriter propertiesWriter = new PropertiesWriter();
    /// <summary>
    /// Both counters only grow for the lifetime of the writer, so ids stay distinct across every
    /// AppendResultSets call.
    /// </summary>
    private int resultValuesBlocksIndex = 1;
    private int resultsBlocksIndex = 1;

    /// <summary>
    /// Create new instance of ModelWriter.
    /// </summary>
    /// <param name="file"></param>
    /// <param name="logger"></param>
    public ModelWriter(File file, ILogger logger)
    {
        this.logger = logger;
        // The same PropertiesWriter is used both for case properties in the database manager and
        // for validation in AddCase.
        databaseManager = new DatabaseManager(file, propertiesWriter);
    }

    /// <summary>
    /// Add new model to the vtfx XML file.
    /// </summary>
    /// <param name="sifModel"></param>
    /// <param name="modelName"></param>
    /// <param name="description"></param>
    /// <param name="requiredSetType"></param>
    /// <param name="includeResults"></param>
    /// <returns></returns>
    internal int AddModel(ISifDataReader sifModel, string modelName, string description,
        SetType requiredSetType, bool includeResults, CaseSettings? defaultCaseSettings = null)
    {
        databaseManager.SetCoreDatabaseSettings(description, defaultCaseSettings);
        var databaseBlock = databaseManager.CreateDatabase(modelName, description);
        if (stateManager == null)
        {
            stateManager = new StateManager(databaseManager);
        }

        // The node cache is kept because ResultsWriter needs it later in this method.
        GnodesCache sifData;
        try
        {
            sifData = WriteNodes(sifModel);
        }
        catch
        {
            var siffModelException =
                new ApplicationException(string.Format("Unable to write {0} to vtfx file.", "nodes"));
            throw siffModelException;
        }

        Dictionary<int, int> elementMap;
        try
        {
            var elementWriter = new ElementWriter(databaseManager, sifModel, logger);
            // elementMap is what lets SetWriter resolve set members to the written elements, so
            // elements must be written before sets.
            elementMap = elementWriter.WriteElements(IsSifData);
        }
        catch
        {
            var siffModelException =
                new ApplicationException(string.Format("Unable to write {0} to vtfx file.", "elements"));
            throw siffModelException;
        }

        var setWriter = new SetWriter(elementMap, databaseManager);

        try
        {
            setWriter.WriteSets(sifModel, requiredSetType);
        }
        catch
        {
            var siffModelException =
                new ApplicationException(string.Format("Unable to write {0} to vtfx file.", "sets"));
            throw siffModelException;
        }

        if (!WriteGeometry())
        {
            throw new Exception(string.Format("Unable to write {0} to vtfx file.", "geometry"));
        }

        var addDefaultState = true;
        if (includeResults)
        {
            try
            {
                var resultsWriter = new ResultsWriter(sifData, 1, sifModel, logger, stateManager, databaseManager);
                // WriteResults returning true means result states were written, so no placeholder
                // state is needed.
                addDefaultState = !resultsWriter.WriteResults();
            }
            catch (Exception e)
            {
                logger.LogError(e, "Result conversion error");
            }
        }
        else
        {
            logger.LogInformation("IncludeResults set to false. Skipping results");
        }

        // Ensures every database has at least one state, labelled "State 1", when it has no result
        // states.
        if (addDefaultState)
        {
            stateManager!.GetOrCreateStateInfoBlock(databaseBlock.Id);
            stateManager.AddOtherStateInfo(databaseBlock.Id, "State 1");
        }

        return databaseBlock.Id;
    }

    /// <summary>
    /// Add post processing case to the vtfx XML file.
    /// </summary>
    /// <param name="caseLabel"></param>
    /// <param name="description"></param>
    /// <param name="legendSetup"></param>
    /// <param name="partsVisibilitySetup"></param>
    /// <param name="modelRef"></param>
    /// <param name="modelSetup"></param>
    /// <returns></returns>
    internal CaseRef AddCase(string caseLabel, string description,
        LegendSetup legendSetup, PartsVisibilitySetup partsVisibilitySetup, ModelSetup modelSetup, string stateLabel,
        int? modelRef = null)
    {
        // -1 means no model was added, and the case then attaches to modelRef, or else to the first database.
        var modelId = -1;
        // A ModelSetup always makes a new model, and that model takes priority over modelRef.
        if (modelSetup != null)
        {
            modelId = AddModel(modelSetup.SifModel,
                modelSetup.ModelName, modelSetup.ModelDescription,
                modelSetup.SetTypes, modelSetup.IncludeResults);
        }

        if (partsVisibilitySetup == null)
        {
            partsVisibilitySetup = new PartsVisibilitySetup();
        }

        // Validation runs before anything is written to the database, so invalid color or opacity
        // values throw ArgumentException with nothing left half-created.
        propertiesWriter.ValidateColor(partsVisibilitySetup.Color);
        propertiesWriter.ValidatePartsVisibilitySetup(partsVisibilitySetup);

        // Example: with no ModelSetup and modelRef 5 the case goes on database 5; with neither, it
        // goes on the first database.
        var databaseId = modelId != -1 ? modelId : modelRef ?? databaseManager.GetFirstDatabase().Id;
        var caseDefinition = databaseManager.PrepareCaseForCreation(databaseId, caseLabel, description,
            null, null, legendSetup, partsVisibilitySetup);

        return new CaseRef
        {
            CaseId = caseDefinition.CaseId,
            ModelRef = databaseId
        };
    }

    /// <summary>
    /// stateManager is only set by AddModel, so at least one model must be added before Dispose is
    /// called.
    /// </summary>
    internal void Dispose()
    {
        databaseManager.Dispose(resultsBlocks);
        stateManager!.Dispose();
    }

    /// <summary>
    /// Writes one geometry with a single element block, part id 1, at geometry index 0; the loop
    /// over one id yields the part name "Part0".
    /// </summary>
    private bool WriteGeometry()
    {
        const uint geometryId = 1; // currently assuming that we only have 1 database and 1 part

        var geometryBlock = new GeometryBlock(geometryId);
        var partIds = new IntArr(new[] { 1 });
        if (!geometryBlock.setElementBlocks(0, partIds, partIds))
        {
            return false;
        }

        if (!databaseManager.WriteCoreBlock(geometryBlock))
        {
            return false;
        }

        var geometryInfo = new GeometryInfoBlock(geometryId);
        for (var i = 0; i < partIds.Count; i++)
        {
            geometryInfo.addPartInfo(0, partIds[i], new Str("Part" + i));
        }

        return databaseManager.WriteCoreBlock(geometryInfo);
    }

    /// <summary>
    /// Write nodes to the VTFx file
    /// </summary>
    private GnodesCache WriteNodes(ISifDataReader sifDataReader)
    {
        var sifData = new GnodesCache(sifDataReader, IsSifData);

        var listOfGcoords = sifData.GetGcoords().ToList();
        // Coordinates are stored flat as x, y, z per node, so n nodes give 3n floats in the same
        // order as nodesId.
        var coordinates = new FloatArr(listOfGcoords.Count * 3);
        var nodesId = new IntArr(listOfGcoords.Count);

        foreach (var gcoord in listOfGcoords)
        {
            nodesId.Add(gcoord.Nodeno);
            coordinates.Add((float)gcoord.Xcoord);
            coordinates.Add((float)gcoord.Ycoord);
            coordinates.Add((float)gcoord.Zcoord);
        }

        var nodeBlock = new NodeBlock(1, coordinates.Count > 0);

        if (!nodeBlock.setNodes(coordinates, nodesId))
        {
            throw new ApplicationException("Error writing node ids to node block");
        }

        if (!databaseManager.WriteCoreBlock(nodeBlock))
        {
            throw new ApplicationException("Error saving node block to the database");
        }
        return sifData;
    }

    /// <summary>
    /// Changes the given result sets in place: each gets this caseId, and each of its states gets
    /// state id 1. The method returns true whenever it does not throw.
    /// </summary>
    public bool AppendResultSets(int caseId, IEnumerable<VtfxResultSet> resultSets)
    {
        var databaseIndex = databaseManager.GetDatabaseId(caseId);
        var database = databaseManager.GetDatabase(databaseIndex);

        foreach (var resultSet in resultSets)
        {
            resultSet.CaseId = caseId;
            foreach (var set in resultSet.StatesWithResults)
            {
                set.StateId = 1;
            }

            AppendResults(resultsBlocksIndex, resultSet, database);
            resultsBlocksIndex++;
        }

        return true;
    }

    private void AppendResults(int resultSetIndex, VtfxResultSet resultSet, Database database)
    {
        resultsBlocks.Add(new ResultsDefinition
        {
            ResultsId = resultSetIndex,
            CaseId = resultSet.CaseId,
            Name = resultSet.Name
        });

        var resultBlock = new ResultBlock(resultSetIndex, ResultBlock.ResultType.Standard,
            ResultBlock.ResultMapping.PerElement);

        // The value 1 is passed as the element block id that each values block maps to, so every
        // state's values refer to element block 1.
        var numberOfStates = 1;
        foreach (var state in resultSet.StatesWithResults)
        {
            AppendValues(resultValuesBlocksIndex, database, numberOfStates, state);

            // Each state gets its own values block id from the shared counter, linked to the
            // result block under that state's id.
            resultBlock.addResultValuesBlock(resultValuesBlocksIndex, state.StateId);

            resultValuesBlocksIndex++;
        }

        resultBlock.ResultId = resultSetIndex;
        resultBlock.Name = new Str(resultSet.Name);

        if (!database.writeBlock(resultBlock))
        {
            throw new Exception("Error during saving Results block");
        }
    }

    /// <summary>
    /// Writes one scalar per element: each ElementResults entry is a key and value pair, and the
    /// key is the element index used in the block.
    /// </summary>
    private void AppendValues(int resultValuesId, Database database, int mapToPartId, IVtfxScalarState scalarStateWithResults)
    {
        var resultValuesBlock = new ResultValuesBlock(resultValuesId,
            ResultValuesBlock.ResultValueDimension.Scalar, true);
        resultValuesBlock.setMapToBlockId(mapToPartId, Block.BlockType.BlockType_ELEMENTS);
        if (!resultValuesBlock.allocateResultValues(scalarStateWithResults.ResultCount))
        {
            throw new Exception("Error during writing result values block.");
        }

        foreach (var resultField in scalarStateWithResults.ElementResults)
        {
            resultValuesBlock.addResultValue1d((float)resultField.Value, resultField.Key);
        }

        database.writeBlock(resultValuesBlock);
    }
}
