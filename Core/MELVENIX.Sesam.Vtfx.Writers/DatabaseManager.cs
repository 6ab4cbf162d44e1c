/*
 * Tracks the databases and cases written into one VTFx file. The first database created becomes
 * the core database. Blocks written through `WriteCoreBlock` are remembered so that
 * `CloneDatabase` can replay them into each new database. Cases are only queued by
 * `PrepareCaseForCreation`, and are created in the file when `Dispose` runs, which takes the
 * result definitions so that each case can be linked to its results. If no case was prepared,
 * `Dispose` creates a single default case on the core database.
 */
using Ceetron.CeetronEnvision.VTFx;
using MELVENIX.Sesam.Vtfx.Core;
using MELVENIX.Sesam.Vtfx.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Case = Ceetron.CeetronEnvision.VTFx.Case;
using File = Ceetron.CeetronEnvision.VTFx.File;

namespace MELVENIX.Sesam.Vtfx.Writers;

internal class DatabaseManager
{
    private readonly File vtfxFile;
    private readonly PropertiesWriter propertiesWriter;
    private CaseSettings? defaultCaseSettings;
    private Database? coreDatabase;
    /// <summary>
    /// Database ids are assigned as 1, 2, 3… in creation order, so id N is stored here under key N.
    /// </summary>
    private readonly Dictionary<int, Database> databaseIdToDatabaseMap = new();
    private readonly Dictionary<int, int> caseToDatabaseMap = new();
    /// <summary>
    /// Every block successfully written to the core database, kept so clones start with the same
    /// content.
    /// </summary>
    private readonly HashSet<Block> coreBlocks = new();
    /// <summary>
    /// Queued cases; the count of this list also determines the next case id.
    /// </summary>
    private readonly List<CaseDefinition> casesToCreate = new();
    private string coreDatabaseDescription = "";

    internal DatabaseManager(File vtfxFile, PropertiesWriter propertiesWriter)
    {
        this.vtfxFile = vtfxFile;
        this.propertiesWriter = propertiesWriter;
    }

    internal void SetCoreDatabaseSettings(string databaseDescription, CaseSettings? defaultCaseSettings = null)
    {
        this.coreDatabaseDescription = databaseDescription;
        this.defaultCaseSettings = defaultCaseSettings;
    }

    internal Database CreateDatabase(string modelName, string description)
    {
        // Ids start at 1 and follow the count of existing databases, e.g. the third database gets
        // id 3.
        var id = databaseIdToDatabaseMap.Count + 1;

        var database = new Database(vtfxFile,
                                    modelName,
                                    id,
                                    Database.SimulationType.ST_ODRIN,
                                    Database.SolutionType.SOL_DYNAMIC,
                                    description);

        // Only the first database ever created becomes the core one; later databases never replace
        // it.
        if (databaseIdToDatabaseMap.Count == 0)
        {
            coreDatabase = database;
        }

        databaseIdToDatabaseMap.Add(id, database);
        return database;
    }

    internal Database CloneDatabase(Database source)
    {
        if (databaseIdToDatabaseMap.Count == 0)
            throw new ArgumentException("Cannot clone database. First database was not yet created.");

        // Example: with databases 1 and 2 already present, the clone of a source named "Model" is
        // called "Model 3" and also gets id 3 from `CreateDatabase`.
        var zeroIndex = databaseIdToDatabaseMap.Count;

        var clone = CreateDatabase($"{source.Name} {zeroIndex + 1}", coreDatabaseDescription);

        // Replays the core blocks in the iteration order of the `HashSet`; the first block the new
        // database refuses aborts the clone with an exception, and the new database has already
        // been registered by then.
        foreach (var block in coreBlocks)
        {
            if (!clone.writeBlock(block))
                throw new ApplicationException($"Cannot clone block of type {block.blockType()}");
        }

        return clone;
    }

    internal Database GetDatabase(int databaseId)
    {
        return databaseIdToDatabaseMap[databaseId];
    }

    internal int GetDatabaseId(int caseId)
    {
        return caseToDatabaseMap[caseId];
    }

    internal Database GetFirstDatabase()
    {
        return coreDatabase;
    }

    internal bool WriteCoreBlock(Block block)
    {
        // Requires `CreateDatabase` to have been called first, because until then the core
        // database is null.
        var result = GetFirstDatabase().writeBlock(block);
        if (result)
            coreBlocks.Add(block);

        return result;
    }

    internal CaseDefinition PrepareCaseForCreation(int databaseId,
                                                   string name,
                                                   string description,
                                                   int? displacementResultId = null,
                                                   int? scalarResultId = null,
                                                   LegendSetup? legendSetup = null,
                                                   PartsVisibilitySetup? partsVisibilitySetup = null
                                                   )
    {
        // The case id is the queue length plus one, e.g. the second prepared case gets id 2; the
        // id is mapped to its database right away so that `GetDatabaseId` works before the case is
        // written.
        var parsedCase = new CaseDefinition(id: GetNextCaseId())
        {
            DatabaseId = databaseId,
            Name = name,
            Description = description,
            DisplacementResultId = displacementResultId,
            ScalarResultId = scalarResultId,
            PartsVisibilitySetup = partsVisibilitySetup,
            LegendSetup = legendSetup
        };

        caseToDatabaseMap.Add(parsedCase.CaseId, databaseId);
        casesToCreate.Add(parsedCase);
        return parsedCase;
    }

    private void CreatePreparedCases(HashSet<ResultsDefinition> resultBlocks)
    {
        foreach (var caseToCreate in casesToCreate)
        {
            var newCase = CreateCase(caseToCreate.CaseId, caseToCreate.DatabaseId, caseToCreate.Name, caseToCreate.Description);

            // A result definition that names the same case id overrides whatever scalar result id
            // was given at preparation.
            var results = resultBlocks.FirstOrDefault(p => p.CaseId == caseToCreate.CaseId);

            if (results != null)
            {
                caseToCreate.ScalarResultId = results.ResultsId;
            }

            propertiesWriter.SetProperties(newCase, caseToCreate);
        }
    }

    private void AddCaseIfMissing()
    {
        // Only runs when no case was prepared at all; the default case then uses id 1 and the core
        // database, with labels from the default settings or "Case 1".
        if (!caseToDatabaseMap.Any())
        {
            var name = defaultCaseSettings?.CaseLabel ?? "Case 1";
            var description = defaultCaseSettings?.Description ?? "Case 1";
            var newCase = CreateCase(GetNextCaseId(), GetFirstDatabase().Id, name, description);
            propertiesWriter.SetProperties(newCase, new CaseDefinition(newCase.Id));
        }
    }

    private int GetNextCaseId()
    {
        return casesToCreate.Count + 1;
    }

    internal void Dispose(HashSet<ResultsDefinition> resultBlocks)
    {
        // Prepared cases are written first; the fallback case is created only if the queue was
        // empty.
        CreatePreparedCases(resultBlocks);
        AddCaseIfMissing();
    }

    internal Ceetron.CeetronEnvision.VTFx.Case CreateCase(int caseId, int databaseId, string name, string description)
    {
        var newCase = new Ceetron.CeetronEnvision.VTFx.Case(vtfxFile, name, caseId, databaseId)
        {
            Description = description
        };

        newCase.setDerivedResultsDisabled(true);

        return newCase;
    }
}
