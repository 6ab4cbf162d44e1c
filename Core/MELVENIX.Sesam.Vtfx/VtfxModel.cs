/*
 * Public entry point that creates a VTFx output file, writes a base model into it, and then lets
 * callers define cases, attach result sets, and finally dispose. The constructor validates the
 * setup, initialises the Ceetron components once per process, creates the file, and adds the model
 * through a `ModelWriter`, which handles all later calls. Case definitions accept either a new
 * model setup or a reference to an existing model, never both. Descriptions are stored as small
 * JSON objects that also carry an element screening mode.
 */
using Ceetron.CeetronEnvision;
using Ceetron.CeetronEnvision.VTFx;
using MELVENIX.Sesam.Vtfx.Interfaces;
using MELVENIX.Sesam.Vtfx.Writers;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Text.Json;
using File = Ceetron.CeetronEnvision.VTFx.File;

namespace MELVENIX.Sesam.Vtfx;

public class VtfxModel : IVtfxModel, IDisposable
{
    private readonly File outputFile;
    private readonly ILogger logger;
    private readonly ModelWriter modelWriter;

    public int BaseModelRef => 1;

    public VtfxModel(ModelSetup modelSetup, Interfaces.FileSettings fileSettings, ILogger? logger = null, CaseSettings? defaultCaseSettings = null, string ceetronLicenseKey = "")
    {
        ValidateModel(modelSetup);
        this.logger = logger ?? new Microsoft.Extensions.Logging.Abstractions.NullLogger<VtfxModel>();

        // Initialisation is skipped when the component is already set up, so the license key
        // passed to any later instance is ignored.
        if (!VTFxComponent.isInitialized())
        {
            VTFxComponent.initialize(CoreComponent.initialize(ceetronLicenseKey));
        }

        outputFile = new File();

        var cFileSettings = new Ceetron.CeetronEnvision.VTFx.FileSettings()
        {
            Binary = fileSettings.Binary,
            ApplicationName = fileSettings.ApplicationName,
            VendorName = fileSettings.VendorName
        };

        // A failed create throws before the model writer exists, so no partial model is written.
        if (!outputFile.create(fileSettings.Name, cFileSettings))
        {
            throw new Exception("Unable to create file");
        }

        modelWriter = new ModelWriter(outputFile, this.logger);

        modelWriter.AddModel(modelSetup.SifModel,
                                            modelSetup.ModelName,
                                            modelSetup.ModelDescription,
                                            modelSetup.SetTypes,
                                            modelSetup.IncludeResults,
                                            defaultCaseSettings);
    }

    public Core.CaseRef DefineCaseWithResults(
        string caseLabel,
        string description,
        string stateLabel,
        Interfaces.LegendSetup? legendSetup = null,
        PartsVisibilitySetup? partsVisibilitySetup = null,
        ModelSetup? modelSetup = null,
        int? modelRef = null)
    {
        legendSetup ??= new Interfaces.LegendSetup(); // default options

        ValidateModel(modelSetup, modelRef);

        // Example: description "Load A" is stored as {"description":"Load
        // A","elementScreening":"ElementScreening"}.
        var description_JSON = JsonSerializer.Serialize(new
        {
            description = description,
            elementScreening = "ElementScreening"
        });

        return modelWriter.AddCase(caseLabel, description_JSON, legendSetup, partsVisibilitySetup, modelSetup, stateLabel, modelRef);
    }

    public Core.CaseRef DefineMeshCase(string caseLabel,
        string description,
        PartsVisibilitySetup? partsVisibilitySetup = null,
        string stateLabel = "Mesh only",
        ModelSetup? modelSetup = null,
        int? modelRef = null)
    {
        ValidateModel(modelSetup, modelRef);

        partsVisibilitySetup ??= new PartsVisibilitySetup(); // default options

        var description_JSON = JsonSerializer.Serialize(new
        {
            description = description,
            elementScreening = "None"
        });

        // Mesh-only cases use a legend whose above/below option is always `Never`, and their JSON
        // screening value is "None".
        var legendSetup = new Interfaces.LegendSetup
        {
            AboveBelowOption = Interfaces.AboveBelowOptions.Never
        };

        return modelWriter.AddCase(caseLabel, description_JSON, legendSetup, partsVisibilitySetup, modelSetup, stateLabel, modelRef);
    }

    private static void ValidateModel(ModelSetup? modelSetup, int? modelRef)
    {
        // Supplying both is rejected; supplying neither passes validation, and the case is left to
        // `ModelWriter` with no new model and no reference.
        if (modelSetup != null && modelRef != null)
        {
            throw new ArgumentException("Either new model or reference to existing one can be given. One excludes the other");
        }

        if (modelSetup != null)
        {
            ValidateModel(modelSetup);
        }
    }

    private static void ValidateModel(ModelSetup modelSetup)
    {
        if (modelSetup.SifModel == null)
        {
            throw new ArgumentException($"{nameof(modelSetup.SifModel)} is required");
        }

        if (string.IsNullOrWhiteSpace(modelSetup.ModelName))
        {
            throw new ArgumentException($"{nameof(modelSetup.ModelName)} is required");
        }
    }

    
    public bool AppendResultSets(int caseId, IEnumerable<Core.VtfxResultSet> resultSets)
    {
        return modelWriter.AppendResultSets(caseId, resultSets);
    }

    public void Dispose()
    {
        modelWriter.Dispose();
        // The model writer is disposed before the file is closed, so anything it writes while
        // disposing still reaches the open file.
        outputFile.close();
    }
}
