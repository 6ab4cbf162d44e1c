/*
 * Holds one row per design load case from a referenced table and turns the parent workflow's
 * checked steps into a tree of executable commands. Before building commands, GetCommand points
 * every row at the run's directory and creates that directory. Each selected row then gets its own
 * sequential command of step commands, and a step may be preceded by a delete of its output
 * folder. The row commands are grouped so they can run in parallel, and any setup commands run
 * before them. Setting DesignLoadCasesTable rebuilds the rows, while UpdateCore reconciles them
 * with the table on the UI dispatcher. Detaching the run deletes its physical directory.
 */
using System.Diagnostics;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Threading;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sigma.ApplicationCore.Logging.Telemetry;
using OBBEBEX.Sigma.ConceptCore.ConceptModel;
using OBBEBEX.Sigma.ConceptCore.DataAnnotations;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.One.Workflow.CommandModel.ParameterModel;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using MELVENIX.SesamX.SesamWorkflows.Concepts;
using MELVENIX.SesamX.SesamWorkflows.Utilities;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    [RequiredParent(typeof(RunsFolder))]
    [HideFromAddConceptContextMenu]
    [NotSelectable]
    [ExecutionRequiresLicence("WIND")]
    public class Run : ExecutableConcept, IExecutableByCommand, IInputOutputFileProvider
    {
        public enum LocalizationKeys
        {
            Execute
        }

        static Run()
        {
            // Registers the Execute action at type load, linking it to ExecuteAsync for running
            // and CanExecute for availability.
            ConceptAction.Register(LocalizationKeys.Execute, (Run x) => x.ExecuteAsync(), (Run x) => x.CanExecute(), true, null, true);
        }

        /// <summary>
        /// Filled by property injection only when a service container is current; Execute falls
        /// back to base.Execute when it holds no strategy.
        /// </summary>
        private readonly ExecutionStrategyHolder executionStrategyHolder;
        public Run() { executionStrategyHolder = new ExecutionStrategyHolder(); SesamWorkflowsServiceContainer.Current?.InjectProperties(executionStrategyHolder); }
        public Run(CompositeConcept parent, string name) : base(parent, name) { executionStrategyHolder = new ExecutionStrategyHolder(); SesamWorkflowsServiceContainer.Current?.InjectProperties(executionStrategyHolder); }

        protected override IEnumerable<object> GetDependencies()
        {
            // The referenced table's current value is the only dependency reported; UpdateCore
            // answers updates by re-syncing rows with it.
            yield return DesignLoadCasesTable.Value;
        }

        protected override void UpdateCore(System.Threading.CancellationToken ct)
        {
            SyncWithDlcTable();
        }

        protected override void OnDetaching()
        {
            var physicalPath = GetPhysicalPath();
            // A missing path or directory skips deletion, and IO or access errors are only traced;
            // any other exception propagates and skips base.OnDetaching.
            if (physicalPath != null && System.IO.Directory.Exists(physicalPath))
            {
                try
                {
                    System.IO.Directory.Delete(physicalPath, true);
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    Trace.TraceWarning($"Could not delete run directory '{physicalPath}' during removal: {ex.Message}");
                }
            }

            base.OnDetaching();
        }

        protected override void GetExecutionModel(out IExecutableTask task, out object context,
            bool throwException = true)
        {
            // No execution model is supplied; this concept is run through GetCommand instead.
            task = null;
            context = null;
        }

        protected override long GetCommandHashCode(IExecutableCommand command)
        {
            // Not cached, ct every time instead for now at least.
            return 0;
        }

        public IExecutableCommand GetCommand()
        {
            var workflow = FindParent<Workflow>();

            if (workflow == null)
            {
                throw new InvalidOperationException("Run is not part of the workflow");
            }

            // Rows receive the working directory, and the directory is created, before any step
            // command is built, because SetCommandParameters reads WorkingDirectory from each
            // row's parameter context.
            SetRunRowsWorkingDirectory();

            CreateDirectory();

            var executableSteps = GetExecutableWorkflowSteps(workflow);
            var dlcRows = GetSelectedDesignLoadCases();
            // With no checked steps or no selected rows, an empty composite is returned rather
            // than null.
            if (executableSteps.Count == 0 || dlcRows.Count == 0)
            {
                return new CompositeExecutableCommand();
            }
            IExecutableCommand[] setupCommands = GetSetupCommands(executableSteps);

            // For example, 3 selected rows and 2 checked steps give 3 row commands, each holding 2
            // step commands plus any cleanup deletes.
            CompositeExecutableCommand runCommand = new CompositeExecutableCommand(
                    dlcRows.Select(runParameters => GetCommandFromWorkflow(workflow, executableSteps, runParameters))
                        .ToArray())
                {
                    // Rows run one after another unless the workflow is parallel, with concurrency
                    // capped by MaxProcesses.
                    RunSequentially = !workflow.IsParallel(),
                    MaxDegreeOfParallelism = workflow.MaxProcesses,
                    FetchInput = true,
                    ContinueOnError = true
                }; // Parallel execution for DLC loop
            if (setupCommands.Length == 0)
            {
                return runCommand;
            }

            // Wrapping setup and runCommand in an outer sequential composite makes all setup
            // commands finish before any row command starts.
            CompositeExecutableCommand setup = new CompositeExecutableCommand(setupCommands) { RunSequentially = true }; // Set RunSequentially=true for any setup steps that must run before the main run
            return new CompositeExecutableCommand(setup, runCommand)
            {
                RunSequentially = true,
                FetchInput = true,
                ContinueOnError = true
            };
        }

        private static IExecutableCommand[] GetSetupCommands(List<Concept> executableSteps)
        {
            // Only steps implementing IConceptWithSetupCommand contribute, and null setup commands
            // are dropped.
            return executableSteps
                .OfType<IConceptWithSetupCommand>()
                .Select(c => c.GetSetupCommand())
                .Where(c => c != null)
                .ToArray();
        }

        private List<RunTableRow> GetSelectedDesignLoadCases()
        {
            return RunTable.Where(p => p.Selected).ToList();
        }

        private static List<Concept> GetExecutableWorkflowSteps(Workflow workflow)
        {
            // Only children whose IsCheckedInWorkflow is true count as steps; unchecked or other
            // children are ignored.
            return workflow.Children.Where(p => p is IWorkflowChildConcept { IsCheckedInWorkflow: true }).ToList();
        }

        public override IActivity ExecuteAsync()
        {
            // Telemetry is logged before the base starts the activity.
            LogRunExecution();
            return base.ExecuteAsync();
        }

        public override bool CanExecute()
        {
            if (!base.CanExecute())
            {
                return false;
            }

            // GetParentWorkflow throws when there is no parent Workflow, so CanExecute throws
            // there rather than returning false.
            var steps = GetExecutableWorkflowSteps(GetParentWorkflow());
            if (steps.Count == 0)
            {
                return false;
            }
            var dlcRows = GetSelectedDesignLoadCases();
            if (dlcRows.Count == 0)
            {
                return false;
            }
            // Steps that are not IExecutable block execution only through HasErrors, while
            // executable steps must each pass their own CanExecute.
            if (steps.Where(p => p is not IExecutable).Any(p => p.HasErrors))
            {
                return false;
            }

            return steps.OfType<IExecutable>().All(p => p.CanExecute());
        }

        public override bool Execute()
        {
            // Wait for validation to complete before executing
            // Some legacy conditions or timing when project has been opened may cause the validation to complete at this time
            this.GetChangeNotificationService().WaitOnUpdate();
            // An injected strategy runs the activity from ExecuteAsync; without one, base.Execute
            // is used.
            return executionStrategyHolder.ExecutionStrategy?.RunActivity(this.ExecuteAsync()) ?? base.Execute();
        }

        private void SetRunRowsWorkingDirectory()
        {
            var workingDirectory = GetPhysicalPath();
            foreach (var parameters in RunTable)
            {
                parameters.SetWorkingDirectory(workingDirectory);
            }
        }

        private void LogRunExecution()
        {
            var commandNames = GetParentWorkflow().GetExecutableConcepts().Select(d => d.GetType().Name).ToList();
            // Command names come from GetExecutableConcepts, not from the checked-step list, and
            // the count is of selected rows.
            TelemetryLogger.LogWorkflowRunExecuted("Singular", RunTable.Count(c => c.Selected), commandNames);
        }

        private Workflow GetParentWorkflow()
        {
            var workflow = FindParent<Workflow>();

            if (workflow == null)
            {
                throw new InvalidOperationException("Run is not part of the workflow");
            }

            return workflow;
        }

        public object GetCommandInput()
        {
            return null;
        }

        // sets up the RunTable if a design load case is selected
        [DataMember, Scriptable(true)]
        public Reference<DesignLoadCasesTable> DesignLoadCasesTable
        {
            get
            {
                // The reference is resolved lazily on each read.
                ResolveReference(ref this.designLoadCasesTable);
                return this.designLoadCasesTable;
            }
            set
            {
                this.SetReference(ref this.designLoadCasesTable, value, "DesignLoadCasesTable");
                // The row list is replaced, not merged, so existing rows and their state are
                // discarded whenever the reference is set.
                this.LoadDesignLoadCases(this.designLoadCasesTable);
                this.RequestUpdate("DesignLoadCasesTable");
            }
        }

        private void LoadDesignLoadCases(Reference<DesignLoadCasesTable> dlcTable)
        {
            // Without a value, the rows and the stored table name are left unchanged.
            if (!dlcTable.HasValue)
            {
                return;
            }

            this.dlcTableName = dlcTable.Value.Name;

            var runConceptDirectory = GetPhysicalPath();
            // Each design load case becomes a row whose working directory sits under this run's
            // physical path.
            this.tableRows = new BulkRelationalList<RunTableRow>(this, "RunTable");
            this.tableRows.AddRange(dlcTable.Value.DesignLoadCases
                .Select(dlcRef => new RunTableRow(new Reference<DesignLoadCase>(dlcRef), runConceptDirectory)).ToList());
        }

        [DataMember, LargeCollection, Undoable(false)]
        public BulkRelationalList<RunTableRow> RunTable
        {
            get
            {
                // load rows
                if (this.tableRows == null)
                {
                    // Lazy creation means RunTable never returns null.
                    this.tableRows = new BulkRelationalList<RunTableRow>(this, "RunTable");
                }

                return this.tableRows;
            }
            set
            {
                this.tableRows = value;
            }
        }

        [DataMember, ReadOnly(true)]
        public string DlcTableName
        {
            get
            {
                return this.dlcTableName;
            }
            set
            {
                this.SetValue(ref this.dlcTableName, value);
            }
        }

        private IExecutableCommand GetCommandFromWorkflow(Workflow workflow, IList<Concept> executableCommands,
            RunTableRow parameters)
        {
            var commands = new List<IExecutableCommand>();
            bool hasLongPaths = false;
            foreach (var executableByCommand in executableCommands.OfType<IExecutableByCommand>())
            {
                // A step is skipped when it is not both a composite part and IExecutable, or when
                // the workflow skips up-to-date activities and its results are current.
                if (executableByCommand is not ICompositeExecutablePart part || part is not IExecutable || (workflow.SkipUpToDateActivities && part.AreResultsUpToDate))
                {
                    continue;
                }
                // The flag is ORed, so one step with a long path is enough to trigger the trace.
                hasLongPaths |= BuildStepCommands(executableByCommand, part, parameters, commands);
            }

            if (hasLongPaths)
            {
                Trace.WriteLine("The working directory path with output files may exceeds the maximum length (260). Please consider moving workspace to a shorter path.");
            }
            // The row is attached as the execution context, which RunCompositeExecutableCommand
            // uses to write the row's progress, status and log.
            return CreateRunCommand(commands, parameters);
        }

        private static bool BuildStepCommands(IExecutableByCommand executableByCommand, ICompositeExecutablePart part,
            RunTableRow parameters, List<IExecutableCommand> childCommands)
        {
            var command = executableByCommand.GetCommand();
            // Parameters are assigned first because the cleanup path depends on the working
            // directory they produce.
            var commandWorkingDirectory = SetCommandParameters(parameters, command);
            // Any delete command is added before the step command, so in the sequential row
            // command it runs first.
            var hasLongPaths = AddCleanupCommandIfNeeded(commandWorkingDirectory, executableByCommand, executableByCommand, childCommands);
            childCommands.Add(new CompositeActivity.ExecutableConceptCommand { Concept = part, ConceptCommand = command });
            return hasLongPaths;
        }

        private RunCompositeExecutableCommand CreateRunCommand(List<IExecutableCommand> childCommands, RunTableRow parameters)
            => new(childCommands.ToArray())
            {
                RunSequentially = true,
                Input = new CompositeActivity.ExecutableConceptContext { Concept = this, ExecutionContext = parameters },
                FetchInput = false
            };

        private static bool AddCleanupCommandIfNeeded(string commandWorkingDirectory, IConcept child, IExecutableByCommand executableByCommand,
            List<IExecutableCommand> childCommands)
        {
            // Commands without a working directory get no cleanup and count as having no long
            // path.
            if (commandWorkingDirectory is null)
            {
                return false;
            }

            // The step's output folder is named after the step, e.g. working directory dir and
            // step Analysis give dir/Analysis.
            var runSubPath = Path.Combine(commandWorkingDirectory, child.Name);

            // Delete operation that s implicitly executed
            if (executableByCommand.ShouldCleanOutputDirectory())
            {
                childCommands.Add(new MELVENIX.SesamX.SesamWorkflows.Commands.DeleteDirectories.DeleteDirectoriesCommand { DirectoryPaths = [runSubPath] });
            }

            // Length is checked whether or not a cleanup command was added.
            return PathBuilder.IsPathTooLong(runSubPath);
        }

        private static string SetCommandParameters(RunTableRow parameters, IExecutableCommand command)
        {
            // Non-parameterized commands get no parameters but may still need execution,
            // e.g. summing up results
            if (command is not IParameterizedObject parameterizedObj)
            {
                return null;
            }

            // Assign path to parameterobject
            var parameterContext = parameters.GetParameterContext();
            parameterizedObj.AssignParameterValues(parameterContext);

            // Reflection looks for a property named WorkingDirectory, public or not; without one,
            // null is returned even though parameters were assigned.
            if (parameterizedObj.GetType().GetProperty("WorkingDirectory", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null)
            {
                // Non-parameterized commands can not throw exception if the working directory property does not exist
                return null;
            }

            parameterContext.TryGetParameter("WorkingDirectory", out object obj);
            // A missing or non-string parameter yields null.
            return obj as string;
        }

        private void SyncWithDlcTable()
        {
            // Update happens in another thread so invoke dispatcher
            Application.Current?.Dispatcher.BeginInvoke(SyncWithDlcTableCore);
        }

        private void SyncWithDlcTableCore()
        {
            // If any row's load case reference has no value, the whole sync is abandoned and the
            // table is left untouched.
            if (RunTable.Any(r => !r.DesignLoadCase.HasValue))
            {
                return;
            }

            if (!DesignLoadCasesTable.HasValue)
            {
                // With no table referenced, all rows are cleared but their directories are not
                // deleted.
                RunTable.Clear();
                return;
            }

            BulkRelationalList<DesignLoadCase> designLoadCases = DesignLoadCasesTable.Value.DesignLoadCases;
            var runConceptDirectory = GetPhysicalPath();

            // ToDictionary throws ArgumentException on a duplicate Id or LoadCaseId.
            var designLoadCasesById = designLoadCases.ToDictionary(d => d.Id);
            var runRowsByLoadCaseId = RunTable.ToDictionary(r => r.LoadCaseId);

            // Rows whose load case no longer exists in the table are marked for removal.
            var rowsToRemove = RunTable.Where(runRow => !designLoadCasesById.ContainsKey(runRow.LoadCaseId)).ToList();

            var (rowsToAdd, startingIndex) = FindNewLoadCases(designLoadCases, runRowsByLoadCaseId, runConceptDirectory);

            CleanupRemovedDirectories(rowsToRemove);

            ApplyTableChanges(rowsToAdd, startingIndex, rowsToRemove);
        }

        /// <summary>
        /// All new rows are inserted as one block at the table position of the first missing case;
        /// e.g. cases [A,B,C,D] with rows for A and C give rows [B,D] and index 1, and no new cases
        /// give index -1.
        /// </summary>
        private static (List<RunTableRow> RowsToAdd, int StartingIndex) FindNewLoadCases(
            IEnumerable<DesignLoadCase> designLoadCases,
            Dictionary<Guid, RunTableRow> runRowsByLoadCaseId,
            string runConceptDirectory)
        {
            var rowsToAdd = new List<RunTableRow>();
            int startingIndex = -1;
            int currentIndex = 0;

            foreach (var dlc in designLoadCases)
            {
                if (!runRowsByLoadCaseId.ContainsKey(dlc.Id))
                {
                    rowsToAdd.Add(new RunTableRow(dlc, runConceptDirectory));
                    if (startingIndex == -1)
                    {
                        startingIndex = currentIndex;
                    }
                }
                currentIndex++;
            }

            return (rowsToAdd, startingIndex);
        }

        private static void CleanupRemovedDirectories(List<RunTableRow> rowsToRemove)
        {
            // Only directories that still exist are deleted, and any failure is ignored.
            foreach (var workingDirectory in rowsToRemove.Select(r => r.WorkingDirectory).Where(Directory.Exists))
            {
                try
                {
                    Directory.Delete(workingDirectory, recursive: true);
                }
                catch (Exception)
                {
                    // Work directory may be locked by executable
                }
            }
        }

        private void ApplyTableChanges(List<RunTableRow> rowsToAdd, int startingIndex, List<RunTableRow> rowsToRemove)
        {
            // Additions are applied before removals, using the index computed against the table
            // order.
            if (rowsToAdd.Count > 0)
            {
                RunTable.AddRange(rowsToAdd, startingIndex);
            }
            if (rowsToRemove.Count > 0)
            {
                RunTable.RemoveRange(rowsToRemove);
            }
        }
        /// <summary>
        /// This run reports no input files and no output files.
        /// </summary>
        public IEnumerable<string> GetInputFiles()
        {
            yield break;
        }

        public IEnumerable<string> GetOutputFiles()
        {
            return [];
        }

        protected override void ExecutionFaulted(FaultedEventArgs args)
        {
            base.ExecutionFaulted(args);
            // The displayable message is refreshed after the base has handled the fault.
            args.UpdateDisplayableMessage();
        }

        private BulkRelationalList<RunTableRow> tableRows;
        private string dlcTableName;
        private Reference<DesignLoadCasesTable> designLoadCasesTable;
    }
}
