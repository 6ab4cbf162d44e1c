/*
 * StructuralAnalysis is an executable concept that must link to a Precompute and may also link to
 * a WasimSolveAnalysis. It is allowed to run only when it has no errors and no executable
 * dependency is in an active status. Its execution model is a fresh StructuralAnalysisTask with a
 * null context. Both constructors mark the object as executed and store the current
 * execution-model hash. The old SimaForce folder and file values are moved into the
 * CoupledAnalysis properties on deserialization. Deprecated forwarding properties print a console
 * notice and then pass through to the new ones. The input parameters are shown only when the
 * parent is not a workflow concept.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Xml.Serialization;
    using MELVENIX.SesamX.SesamWorkflows.ApplicationCore;
    using MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;
    using MELVENIX.SesamX.SesamWorkflows.Enums;
    using MELVENIX.SesamX.SesamWorkflows.Extensions;
    using MELVENIX.SesamX.SesamWorkflows.Utilities;
    using OBBEBEX.One.TaskExecution.ExecutionModel;
    using OBBEBEX.Sigma.ApplicationCore.DataAnnotations;
    using OBBEBEX.Sigma.ConceptCore.ConceptModel;
    using OBBEBEX.Sigma.ModelCore;
    using GALDALOR.Commons.ModelCore;
    using GALDALOR.HydroD.Analysis;
    using GALDALOR.Sesam.Commons.ApplicationCore;
    using GALDALOR.Sesam.Commons.ConceptCore;
    using GALDALOR.Sigma.ConceptCore.ConceptModel;

    /// <summary>
    /// Must sit under an AnalysesFolder or a CompositeActivity, and execution needs the "WIND"
    /// licence.
    /// </summary>
    [RequiredParent(typeof(AnalysesFolder), typeof(CompositeActivity))]
    [ExecutionRequiresLicence("WIND")]
    public class StructuralAnalysis : ExecutableConcept, IWorkflowChildConcept
    {
        private StructuralAnalysisType options;

        private Reference<Precompute> precompute;

        private Reference<WasimSolveAnalysis> wasimSolveAnalysis;

        private bool generateResultsInterfaceFile;

        private bool useBinFilesForReconstruction;

        private bool includeDriftMotionCorrection;

        private string simaFolderPath = string.Empty;

        private string simaFileName = string.Empty;

        private CoupledAnalysisType coupledAnalysisType;

        private double? environmentalLoadFactor;

        private double? permanentLoadFactor;

        private double startTime;

        private double endTime;

        /// <summary>
        /// Defaults to true for new instances.
        /// </summary>
        private bool isCheckedInWorkflow = true;

        public StructuralAnalysis()
        {
            this.MarkResultsHaveNotChanged();
        }

        public StructuralAnalysis(CompositeConcept parent, string name)
            : base(parent, name)
        {
            // Only the parented constructor turns this on; the parameterless constructor leaves it
            // false.
            this.UseBinFilesForReconstruction = true;
            // Runs after the default above is applied, so the stored hash is computed from the
            // finished initial state.
            this.MarkResultsHaveNotChanged();
        }

        public IList<Reference<WasimSolveAnalysis>> WasimSolvesList
        {
            get
            {
                // The search is scoped to the first ancestor implementing IWorkflowConcept that
                // GetAncestors returns. With no such ancestor, it falls back to the whole
                // workspace root.
                var workflowConcept = this.GetAncestors(false).FirstOrDefault(a => a is IWorkflowConcept);
                var list = (workflowConcept ?? this.GetRoot())
                    .GetDescendants<WasimSolveAnalysis>(false)
                    .Select(el => new Reference<WasimSolveAnalysis>(el))
                    .ToList();
                // An empty reference goes first so the picker offers a "none" choice. With two
                // analyses found, the list holds three entries and index 0 is empty.
                list.Insert(0, new Reference<WasimSolveAnalysis>());
                return list;
            }
        }

        public override bool CanExecute()
        {
            if (this.HasAnyErrors)
            {
                return false;
            }

            // GetDependencies yields only Precompute.Value. If that value is null, OfType drops
            // it, All runs over an empty sequence and returns true, so execution depends only on
            // the error check.
            return this.GetDependencies().OfType<IExecutable>().All(dependency => !dependency.IsInActiveStatus());
        }

        protected override void UpdateCore(CancellationToken ct)
        {
        }

        protected override void GetExecutionModel(out IExecutableTask task, out object context, bool throwException = true)
        {
            // A new task is built on each call, and no context object is passed.
            task = new StructuralAnalysisTask();
            context = null;
        }

        private void MarkResultsHaveNotChanged()
        {
            // Storing the hash together with Executed = true makes the current state count as
            // already run until the hash differs.
            this.Executed = true;
            this.ExecutionModelHashCode = this.ComputeExecutionModelHashCode();
        }

        protected override IEnumerable<object> GetDependencies()
        {
            yield return this.Precompute.Value;
        }

        public override void OnReferenceStateChanged(WorkspaceObject source)
        {
            base.OnReferenceStateChanged(source);
            if (source is Precompute precomputeRef)
            {
                // The reference is rebuilt from the source's Id, so Precompute then points at
                // whichever Precompute raised the change.
                this.Precompute = Reference<Precompute>.Parse(precomputeRef.Id);
            }
        }

        internal enum LocalizationKeys
        {
            PrecomputeIsNotExecuted,
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public static bool IsDirectAnalysisEnabled => false;

        /// <summary>
        /// True when the parent is anything other than an IWorkflowConcept, including no parent.
        /// The VisibleBy attributes below use it to show or hide the input fields.
        /// </summary>
        public bool ShowInputParameters => this.GetParent() is IWorkflowConcept == false;

        [DataMember]
        [Scriptable]
        public StructuralAnalysisType Options
        {
            get => this.options;
            set => this.SetValue(ref this.options, value, propertyName: nameof(this.Options));
        }

        [DataMember]
        [Scriptable]
        [RequiredReference]
        [ValidationMethod("ValidatePrecomputeExecuted")]
        public Reference<Precompute> Precompute
        {
            get
            {
                this.ResolveReference(ref this.precompute);
                return this.precompute;
            }

            set
            {
                // Changing the Precompute link is flagged as affecting results. The
                // WasimSolveAnalysis setter below passes no such flag.
                this.SetReference(ref this.precompute, value, PropertyChangedFlags.AffectsResults, "Precompute");
            }
        }

        [DataMember]
        [Scriptable]
        [ItemsSourceProperty(nameof(WasimSolvesList))]
        public Reference<WasimSolveAnalysis> WasimSolveAnalysis
        {
            get
            {
                this.ResolveReference(ref this.wasimSolveAnalysis);
                return this.wasimSolveAnalysis;
            }

            set
            {
                this.SetReference(ref this.wasimSolveAnalysis, value, propertyName: nameof(this.WasimSolveAnalysis));
            }
        }

        [DataMember]
        [Scriptable]
        [EnableBy(nameof(Options), StructuralAnalysisType.ResponseReconstruction)]
        public bool GenerateResultsInterfaceFile
        {
            get => this.generateResultsInterfaceFile;
            set => this.SetValue(ref this.generateResultsInterfaceFile, value, propertyName: nameof(this.GenerateResultsInterfaceFile));
        }

        [DataMember]
        [Scriptable]
        public bool UseBinFilesForReconstruction
        {
            get => this.useBinFilesForReconstruction;
            set => this.SetValue(ref this.useBinFilesForReconstruction, value, propertyName: nameof(this.UseBinFilesForReconstruction));
        }

        [DataMember]
        [Scriptable]
        [VisibleBy(nameof(Options), StructuralAnalysisType.ResponseReconstruction)]
        public bool IncludeDriftMotionCorrection
        {
            get => this.includeDriftMotionCorrection;
            set => this.SetValue(ref this.includeDriftMotionCorrection, value, propertyName: nameof(this.IncludeDriftMotionCorrection));
        }

        [DataMember]
        [Scriptable]
        public CoupledAnalysisType CoupledAnalysisType
        {
            get => this.coupledAnalysisType;
            set => this.SetValue(ref this.coupledAnalysisType, value, propertyName: nameof(this.CoupledAnalysisType));
        }

        [DataMember]
        [Scriptable]
        [DirectoryPath]
        [VisibleBy(nameof(ShowInputParameters))]
        public string CoupledAnalysisFolderPath
        {
            get => this.simaFolderPath;
            // The incoming path goes through RelativePath with the workspace startup directory,
            // which is null when there is no workspace, before it is stored.
            set => this.SetValue(ref this.simaFolderPath, value.RelativePath(this.GetWorkspace()?.StartupDirectory, this.GetRelativePath));
        }

        [DataMember]
        [Scriptable]
        [VisibleBy(nameof(ShowInputParameters))]
        public string CoupledAnalysisFileName
        {
            get => this.simaFileName;
            set => this.SetValue(ref this.simaFileName, value);
        }

        [DataMember]
        [Scriptable]
        [VisibleBy(nameof(ShowInputParameters))]
        public double? EnvironmentalLoadFactor
        {
            get => this.environmentalLoadFactor;
            set => this.SetValue(ref this.environmentalLoadFactor, value);
        }

        [DataMember]
        [Scriptable]
        [VisibleBy(nameof(ShowInputParameters))]
        public double? PermanentLoadFactor
        {
            get => this.permanentLoadFactor;
            set => this.SetValue(ref this.permanentLoadFactor, value);
        }

        [DataMember]
        [Scriptable]
        [VisibleBy(nameof(ShowInputParameters))]
        public double StartTime
        {
            get => this.startTime;
            set => this.SetValue(ref this.startTime, value);
        }

        [DataMember]
        [Scriptable]
        [VisibleBy(nameof(ShowInputParameters))]
        public double EndTime
        {
            get => this.endTime;
            set => this.SetValue(ref this.endTime, value);
        }

        [DataMember]
        [Scriptable]
        public bool IsCheckedInWorkflow
        {
            get => this.isCheckedInWorkflow;
            set => this.SetValue(ref this.isCheckedInWorkflow, value);
        }

        /// <summary>
        /// Receives data stored under the old SimaForceFolderPath element name. EmitDefaultValue =
        /// false keeps the value out of saved output once OnDeserialized has nulled it.
        /// </summary>
        [XmlElement(nameof(SimaForceFolderPath))]
        [DataMember(IsRequired = false, Name = nameof(SimaForceFolderPath), EmitDefaultValue = false)]
        public string LegacySimaBladedFolder { get; set; }

        [XmlElement(nameof(SimaForceFileName))]
        [DataMember(IsRequired = false, Name = nameof(SimaForceFileName), EmitDefaultValue = false)]
        public string LegacySimaBladedFileName { get; set; }

        /// <summary>
        /// Deprecated alias that is ignored by XML, hidden from scripting and skipped for
        /// injection. Each get or set prints a notice and forwards to CoupledAnalysisFolderPath.
        /// </summary>
        [XmlIgnore]
        [Scriptable(false)]
        [SkipInjection]
        public string SimaForceFolderPath
        {
            get
            {
                System.Console.WriteLine($"{nameof(this.SimaForceFolderPath)} is deprecated. " +
                                         $"Command is changed to {nameof(this.CoupledAnalysisFolderPath)}.\n");
                return this.CoupledAnalysisFolderPath;
            }

            set
            {
                System.Console.WriteLine($"{nameof(this.SimaForceFolderPath)} is deprecated. " +
                                         $"Command is changed to {nameof(this.CoupledAnalysisFolderPath)}.\n");
                this.CoupledAnalysisFolderPath = value;
            }
        }

        [XmlIgnore]
        [Scriptable(false)]
        [SkipInjection]
        public string SimaForceFileName
        {
            get
            {
                System.Console.WriteLine($"{nameof(this.SimaForceFileName)} is deprecated. " +
                                         $"Command is changed to {nameof(this.CoupledAnalysisFileName)}.\n");
                return this.CoupledAnalysisFileName;
            }

            set
            {
                System.Console.WriteLine($"{nameof(this.SimaForceFileName)} is deprecated. " +
                                         $"Command is changed to {nameof(this.CoupledAnalysisFileName)}.\n");
                this.CoupledAnalysisFileName = value;
            }
        }

        protected override void OnDeserialized()
        {
            base.OnDeserialized();

            // Migration of old data: a non-empty legacy value is copied through the new setter, so
            // it also gets the relative-path conversion. It is then cleared so it is not written
            // back under the old name.
            if (!string.IsNullOrEmpty(this.LegacySimaBladedFolder))
            {
                this.CoupledAnalysisFolderPath = this.LegacySimaBladedFolder;
                this.LegacySimaBladedFolder = null;
            }

            if (!string.IsNullOrEmpty(this.LegacySimaBladedFileName))
            {
                this.CoupledAnalysisFileName = this.LegacySimaBladedFileName;
                this.LegacySimaBladedFileName = null;
            }
        }

        private ValidationResult ValidatePrecomputeExecuted(string propertyName, object value)
        {
            var activity = this.Precompute.Value;
            // Fails only when a Precompute exists and has not been executed. A null Precompute
            // passes this check.
            return activity is { Executed: false }
                ? this.CreateLocalizedValidationResult(LocalizationKeys.PrecomputeIsNotExecuted, Severity.Error)
                : ValidationResult.Success;
        }
    }
}
