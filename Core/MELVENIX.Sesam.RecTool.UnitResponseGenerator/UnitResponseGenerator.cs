/*
 * Builds one composite command from the pressure analyses that the run options select and, when
 * UnitNodalResponse is set, adds the unit nodal and line load analyses. It then runs the command
 * and writes the shared ResponseDatabase to the output folder as JSON. Every command gets the same
 * SharedContext, whose ResponseDatabase is seeded with the transformation, water depth and gravity
 * read from the analysis workspace and is serialized only after the run. When Optimized output is
 * requested, the SIN databases are converted to MMF, and the SIN files are deleted unless Sesam
 * output is also requested.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>
    /// Commands generator for the unit responses: the pressure analyses the run options select, then the unit nodal
    /// and line load analyses, run behind the licence check; the output folder gets ResponseDatabase.json and the
    /// databases in the requested formats.
    /// </summary>
    [Export(typeof(IUnitResponseGenerator))]
    public class UnitResponseGenerator : CommandsGenerator, IUnitResponseGenerator
    {
        public const string ResponseDatabaseFileName = "ResponseDatabase.json";

        private readonly IUnitResponseAnalysisFactory analysisFactory;
        private readonly IPressureLoadsCommandBuilder pressureLoadsCommandBuilder;
        private readonly INodalLoadsCommandBuilder nodalLoadsCommandBuilder;
        private readonly ILineLoadsCommandBuilder lineLoadsCommandBuilder;
        private readonly IPrecomputeDatabaseConverter databaseConverter;
        private ILogger logger = NullLogger.Instance;

        [ImportingConstructor]
        public UnitResponseGenerator(IUnitResponseAnalysisFactory analysisFactory, IPressureLoadsCommandBuilder pressureLoadsCommandBuilder,
            INodalLoadsCommandBuilder nodalLoadsCommandBuilder, ILineLoadsCommandBuilder lineLoadsCommandBuilder, IPrecomputeDatabaseConverter databaseConverter)
        {
            this.analysisFactory = analysisFactory;
            this.pressureLoadsCommandBuilder = pressureLoadsCommandBuilder;
            this.nodalLoadsCommandBuilder = nodalLoadsCommandBuilder;
            this.lineLoadsCommandBuilder = lineLoadsCommandBuilder;
            this.databaseConverter = databaseConverter;
        }

        [Import(AllowDefault = true)]
        public ILogger? Logger
        {
            get => logger;
            // A null import is replaced by NullLogger, so the logger is never null and logging
            // calls need no null check.
            set => logger = value ?? NullLogger.Instance;
        }

        public async Task GenerateUnitResponses(string femFilePath, string inputFolder, string executionFolder, string outputFolder,
            bool excludeTanks, int[] externalNodeNumbers, int[] crossSectionTypes, Host host, string? simaForcePath,
            string? bladedPosPath, bool isSequential, bool formatted, int maxDegreeOfParallelism, RunOptions runOptions,
            bool removeLoads, OutputFormat[] outputFormats)
        {
            // Invalid folders end the call before any workspace is created or any file is written.
            if (!IsValidInput(logger, inputFolder, executionFolder, outputFolder))
            {
                return;
            }

            var analysis = analysisFactory.CreateAnalysisWorkspace(femFilePath, inputFolder, executionFolder, outputFolder, excludeTanks, host, formatted, isSequential, removeLoads);
            // This may be null, and the null-conditional reads below then leave WaterDepth and
            // Gravity null in the database.
            var waterDepthAndGravity = analysis.ReadWaterDepthAndGravity();
            var sharedContext = new SharedContext(new ResponseDatabase
            {
                CoordinateSystemTransformation = analysis.ReadCoordinateSystemTransformation(),
                WaterDepth = waterDepthAndGravity?.waterDepth,
                Gravity = waterDepthAndGravity?.gravity,
            });

            List<IExecutableCommand> commands = pressureLoadsCommandBuilder.GetPressureLoadExecutableCommands(analysis, sharedContext, runOptions);
            if (runOptions.HasFlag(RunOptions.UnitNodalResponse))
            {
                commands.Add(nodalLoadsCommandBuilder.GetNodalLoadsExecutableCommand(analysis, externalNodeNumbers, simaForcePath!, bladedPosPath!, crossSectionTypes, sharedContext));
                // The line load analysis is added only together with the nodal one, and only when
                // at least one cross-section type is given. The nodal analysis is added even when
                // the array is empty.
                if (crossSectionTypes.Length > 0)
                {
                    commands.Add(lineLoadsCommandBuilder.GetLineLoadsExecutableCommand(analysis, crossSectionTypes, sharedContext));
                }
            }

            var command = new CompositeExecutableCommand(commands.ToArray())
            {
                RunSequentially = isSequential,
                MaxDegreeOfParallelism = maxDegreeOfParallelism,
                ContinueOnError = false, FetchInput = true,
            };
            await ExecuteCommandRunner(command, logger);

            // This is written after the awaited run, so the JSON includes whatever the commands
            // stored in the shared ResponseDatabase.
            await File.WriteAllTextAsync(Path.Combine(outputFolder, ResponseDatabaseFileName), JsonSerializer.Serialize(sharedContext.ResponseDatabase));
            if (outputFormats.Contains(OutputFormat.Optimized))
            {
                // The SIN files are listed before the conversion, so the loop below deletes only
                // the files that existed then, not anything the conversion writes into the same
                // folder.
                var sinFiles = Directory.GetFiles(outputFolder, "*.SIN");
                await databaseConverter.Convert(Path.Combine(outputFolder, "*.SIN"), outputFolder, "MMF");
                // For example, [Optimized] deletes the SIN files and keeps only the MMF output,
                // while [Optimized, Sesam] keeps both.
                if (!outputFormats.Contains(OutputFormat.Sesam))
                {
                    foreach (var sinFile in sinFiles)
                    {
                        File.Delete(sinFile);
                    }
                }
            }
        }
    }
}
