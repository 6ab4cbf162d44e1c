/*
 * RunTableRow wraps a reference to one design load case and presents that case's values as
 * read-only properties. When the reference has no value, each property falls back to a default:
 * empty, zero, false or null. Each row also carries its own run state: execution status, log,
 * progress and a working directory named after the load case and the row id. The constructor must
 * assign the row id before building the directory from it. GetParameterContext packs the load-case
 * values and the directory into a parameter context, and OnDeserialized rebuilds the unserialized
 * link text from the stored status.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Windows.Input;
    using MELVENIX.One.Workflow.CommandModel.ParameterModel;
    using OBBEBEX.One.TaskExecution.ExecutionModel;
    using GALDALOR.Commons.ModelCore;
    using GALDALOR.Sesam.Commons.ConceptCore;
    using GALDALOR.Sesam.Commons.PresentationCore;
    using PropertyTools.DataAnnotations;

    /// <summary>
    ///     Row defining a design load case and/or direct analysis in the run table.
    /// </summary>
    public class RunTableRow : WorkspaceObjectSlimAttachDetachNotifications
    {
        /// <summary>
        /// Initial Log text for a row created with a load case.
        /// </summary>
        public const string NotStarted = "Not started.";

        public const string OpenResultsText = "Open Folder";

        /// <summary>
        /// Backing reference for DesignLoadCase. The read-through properties use this field
        /// directly, without the resolve step in the DesignLoadCase getter.
        /// </summary>
        private Reference<DesignLoadCase> designLoadCase;

        private string log;

        private string workingDirectory;

        private Guid rowId;

        private TaskProgressEventType executionStatus;

        private string resultsHyperlinkText;

        private string progress;

        public RunTableRow()
        {
        }

        public RunTableRow(Reference<DesignLoadCase> designLoadCase, string runConceptDirectory)
        {
            this.designLoadCase = designLoadCase;
            // The id must exist before SetWorkingDirectory runs, because the directory name ends
            // with it.
            this.rowId = System.Guid.NewGuid();
            this.log = NotStarted;
            this.SetWorkingDirectory(runConceptDirectory);
        }

        /// <summary>
        /// Returns the "Open Folder" link text only for terminal states (completed, faulted,
        /// canceled), so a run that is pending or running shows an empty link.
        /// </summary>
        public static string GetResultsHyperlinkText(TaskProgressEventType state)
        {
            return state is TaskProgressEventType.TaskCompleted or TaskProgressEventType.TaskFaulted or TaskProgressEventType.TaskCanceled ? OpenResultsText : string.Empty;
        }

        protected override void OnDeserialized()
        {
            base.OnDeserialized();

            // ResultsHyperlinkText is not a DataMember, so it is rebuilt from the deserialized
            // status. The ExecutionStatus setter leaves it unchanged, so outside deserialization
            // it has to be set separately, for example from GetResultsHyperlinkText.
            this.ResultsHyperlinkText = GetResultsHyperlinkText(this.executionStatus);
        }

        public void SetWorkingDirectory(string runConceptDirectory)
        {
            var desLoadCaseName = this.designLoadCase.Value?.Name ?? string.Empty;

            // Example: directory "C:\runs", name "DLC1" and a row id g give "C:\runs\DLC1_g". With
            // no load case the name is empty and the folder becomes "_g", which is still unique
            // per row.
            this.workingDirectory = Path.Combine(runConceptDirectory, desLoadCaseName + "_" + this.RowId);
        }

        /// <summary>
        /// With no load case, these getters give Guid.Empty, false, an empty name, null factors and
        /// zero times and probability.
        /// </summary>
        public Guid LoadCaseId => this.designLoadCase.Value?.Id ?? System.Guid.Empty;

        public bool Selected => this.designLoadCase.Value?.Selected ?? false;

        public string Name => this.designLoadCase.Value?.Name ?? string.Empty;

        public double? EnvironmentalLoadFactor => this.designLoadCase.Value?.EnvironmentalLoadFactor;

        public double? PermanentLoadFactor => this.designLoadCase.Value?.PermanentLoadFactor;

        public double StartTime => this.designLoadCase.Value?.StartTime ?? 0;

        public double StopTime => this.designLoadCase.Value?.StopTime ?? 0;

        public double ProbabilityOccurrence => this.designLoadCase.Value?.ProbabilityOccurrence ?? 0;

        /// <summary>
        /// Implement command for opening folder
        /// </summary>
        public ICommand OpenResults => new DelegateCommand(() =>
        {
            // Does nothing when the folder does not exist, for example before the run has created
            // it.
            if (Directory.Exists(this.WorkingDirectory))
            {
                // The path is quoted so that a directory containing spaces reaches explorer.exe as
                // one argument.
                _ = Process.Start(new ProcessStartInfo
                {
                    FileName = "explorer.exe",
                    Arguments = "\"" + this.WorkingDirectory + "\"",
                    UseShellExecute = true,
                });
            }
        });

        [DataMember]
        public TaskProgressEventType ExecutionStatus
        {
            get => this.executionStatus;
            set => this.SetValue(ref this.executionStatus, value, propertyName: nameof(this.ExecutionStatus));
        }

        [DataMember]
        public System.Guid RowId
        {
            get => this.rowId;
            set => this.SetValue(ref this.rowId, value, propertyName: nameof(this.RowId));
        }

        public string ResultsHyperlinkText
        {
            get => this.resultsHyperlinkText;
            set => this.SetValue(ref this.resultsHyperlinkText, value, propertyName: nameof(this.ResultsHyperlinkText));
        }

        [DataMember]
        [Scriptable(false)]
        public Reference<DesignLoadCase> DesignLoadCase
        {
            get
            {
                this.ResolveReference(ref this.designLoadCase);
                return this.designLoadCase;
            }

            set
            {
                this.SetReference(ref this.designLoadCase, value, propertyName: "DesignLoadCase");
            }
        }

        [ReadOnly(true)]
        public string Progress
        {
            get => this.progress;
            set => this.SetValue(ref this.progress, value, propertyName: nameof(this.Progress));
        }

        [ReadOnly(true)]
        public string Log
        {
            get => this.log;
            set => this.SetValue(ref this.log, value, propertyName: nameof(this.Log));
        }

        /// <summary>
        /// Plain auto-property: not serialized and raises no change notification through SetValue.
        /// </summary>
        public string LastMessage { get; set; }

        [DataMember]
        [ReadOnly(true)]
        public string WorkingDirectory
        {
            get => this.workingDirectory;
            set => this.SetValue(ref this.workingDirectory, value, propertyName: nameof(this.WorkingDirectory));
        }

        public IParameterContext GetParameterContext()
        {
            ParameterContext context = new();
            // The load factors are optional and are added only when the load case supplies them.
            // Every other parameter below is always set.
            if (this.EnvironmentalLoadFactor.HasValue)
            {
                context.SetParameter("EnvironmentalLoadFactor", this.EnvironmentalLoadFactor);
            }

            if (this.PermanentLoadFactor.HasValue)
            {
                context.SetParameter("PermanentLoadFactor", this.PermanentLoadFactor);
            }

            context.SetParameter("StartTime", this.StartTime);
            context.SetParameter("StopTime", this.StopTime);
            // These lines read DesignLoadCase.Value without a null check, so this method requires
            // a resolved load case, unlike StartTime and StopTime, which fall back to 0.
            context.SetParameter("CoupledAnalysisFolder", this.DesignLoadCase.Value.CoupledAnalysisFolder);
            context.SetParameter("CoupledAnalysisFileName", this.DesignLoadCase.Value.CoupledAnalysisFileName);
            context.SetParameter("ProbabilityOccurrence", this.DesignLoadCase.Value.ProbabilityOccurrence);
            context.SetParameter("WorkingDirectory", this.WorkingDirectory);
            context.SetParameter("Name", this.DesignLoadCase.Value.Name);
            return context;
        }
    }
}
