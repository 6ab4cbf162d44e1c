using System.Collections.Specialized;
using System.Runtime.Serialization;

using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

using OBBEBEX.One.TaskExecution.ExecutionModel;
using OBBEBEX.Sigma.ApplicationCore;
using OBBEBEX.Sigma.ConceptCore.ConceptModel;
using OBBEBEX.Sigma.ModelCore;

using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.Analysis;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel.Executables;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel.WorkflowExecution;

using PropertyTools.DataAnnotations;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;
/// <summary>
/// Represents a custom analysis that can be executed by a script.
/// </summary>
[RequiredParent(new[] { typeof(AnalysesFolder), typeof(CompositeActivity) })]
[ExecutionRequiresLicence(new[] { "HydroD", "WIND" })]
[DataContract]
public class CustomAnalysis : ExecutableConcept, IExecutableByCommand
{
    private readonly CustomAnalysisDependencies dependencies;
    private RelationalList<CustomProperty> properties;
    private string inlineScript;

    /// <summary>
    /// Represents a custom analysis.
    /// </summary>
    static CustomAnalysis()
    {
        // Registers the Execute action for every instance. It is hidden when the parent is a
        // Workflow, so such analyses run only through the workflow.
        ConceptAction.Register<CustomAnalysis>(
            LocalizationKeys.Execute,
            x => { x.ExecuteAsync(); },
            x => x.CanExecute() && x.GetParent() is not Workflow, // disallow executing from custom analysis in workflow.
            runAsynchronously: true);
    }
    /// <summary>
    /// Represents a custom analysis.
    /// </summary>
    public CustomAnalysis()
    {
        this.dependencies = new CustomAnalysisDependencies();
        // When no service container exists, every dependency stays null. IsExecutionBlocked then
        // throws, and no scripting service is created.
        SesamWorkflowsServiceContainer.Current?.InjectProperties(this.dependencies);
    }
    /// <summary>
    /// Represents a custom analysis.
    /// </summary>
    public CustomAnalysis(CompositeConcept parent, string name) : base(parent, name)
    {
        this.dependencies = new CustomAnalysisDependencies();
        SesamWorkflowsServiceContainer.Current?.InjectProperties(this.dependencies);
    }
    /// <summary>
    /// Gets the results associated with this custom analysis.
    /// </summary>
    [DataMember]
    [Scriptable(false)]
    public RelationalList<CustomProperty> Results
    {
        get
        {
            // Created lazily on first access and attached to this concept under the name Results.
            return this.results ??= InitializeCollection(ref this.results);

            RelationalList<CustomProperty> InitializeCollection(ref RelationalList<CustomProperty> collection)
            {
                collection = new RelationalList<CustomProperty>(this, nameof(this.Results), true);
                collection.CollectionChanged += (_, args) =>
                {
                    if (args.Action != NotifyCollectionChangedAction.Add && args.Action != NotifyCollectionChangedAction.Remove)
                        return;
                };
                return collection;
            }
        }
    }

    private RelationalList<CustomProperty> results;
    private bool isCheckedInWorkflow = true;

    /// <summary>
    /// Gets or sets a value indicating whether the custom analysis is checked in the workflow.
    /// </summary>
    [DataMember]
    [Scriptable]
    public bool IsCheckedInWorkflow
    {
        get => this.isCheckedInWorkflow;
        set => this.SetValue(ref this.isCheckedInWorkflow, value, nameof(this.IsCheckedInWorkflow));
    }

    /// <summary>
    /// Executes the script associated with this custom analysis asynchronously.
    /// </summary>
    public override IActivity ExecuteAsync()
    {
        // Returns null rather than an activity when blocked, so callers of ExecuteAsync must
        // handle a null result.
        if (this.IsExecutionBlocked())
        {
            // Python are blocking HydroD executions if insufficient default licences are managed to checkout
            this.TraceLocalizedLine(typeof(CustomAnalysis), LocalizationKeys.LackOfPythonSupport);
            return null; 
        }

        return base.ExecuteAsync();
    }

    /// <summary>
    /// Executes the script associated with this custom analysis synchronously.
    /// </summary>
    /// <returns>True if the execution was successful; false otherwise.</returns>
    public override bool Execute()
    {
        // With an execution strategy the run goes through it; a blocked run passes it a null
        // activity. Without a strategy base.Execute is used.
        return this.dependencies.ExecutionStrategy?.RunActivity(this.ExecuteAsync()) ?? base.Execute();
    }

    /// <summary>
    /// Determines whether the execution is blocked or not.
    /// </summary>
    /// <returns><c>true</c> if the execution is blocked; otherwise, <c>false</c>.</returns>
    internal bool IsExecutionBlocked()
    {
        // Python are blocking HydroD executions if insufficient default licences are managed to checkout
        return this.dependencies.ScriptingLanguageSelector.ScriptingLanguage == ScriptingLanguage.DotnetPython &&
               this.dependencies.ScriptingCapabilities.SupportsPython == false;
    }

    /// <summary>
    /// Updates the core.
    /// </summary>
    /// <param name="ct">The cancellation token.</param>
    protected override void UpdateCore(CancellationToken ct)
    {
    }


    /// <summary>
    /// Gets the execution model for the custom analysis.
    /// </summary>
    /// <param name="task">The executable task.</param>
    /// <param name="context">The task input.</param>
    /// <param name="throwException">if set to <c>true</c>, throws an exception when the command is null.</param>
    protected override void GetExecutionModel(out IExecutableTask task, out object context,
        bool throwException = true)
    {
        // If GetCommand returns anything other than CustomAnalysisCommand, both outputs are null
        // and throwException has no effect.
        var command = this.GetCommand() as CustomAnalysisCommand;
        task = command?.GetExecutableTask();
        context = command?.GetTaskInput(null);
    }
    /// <summary>
    /// Gets the command for the custom analysis.
    /// </summary>
    /// <returns>The command.</returns>
    public IExecutableCommand GetCommand()
    {
        // Parameters are read from the custom properties the user added to the Results list, the
        // only list of custom properties on this analysis.
        var command = new CustomAnalysisCommand
        {
            ScriptingService = this.CreateAndSetupScriptingService(),
            Parameters = this.Results.ToDictionary(p => p.Name, p => p.Value),
            Script = this.InlineScript,
            Workspace = this.GetWorkspace(),
            ExecutionFailedMessage = this.GetLocalizedString(LocalizationKeys.ExecutionFaultedMessage)
        };

        return command;
    }


    /// <summary>
    /// Gets the command input for the custom analysis.
    /// </summary>
    /// <returns>The command input.</returns>
    public object GetCommandInput() => null;

    /// <summary>
    /// Computes the hash code of the input.
    /// </summary>
    /// <returns>The hash code of the input.</returns>
    protected override long ComputeInputHashCode() => this.InlineScript?.GetHashCode() ?? 0;
    /// <summary>
    /// Creates and sets up a scripting service with the specified namespaces.
    /// </summary>
    /// <returns>The configured scripting service.</returns>
    private IScriptingService CreateAndSetupScriptingService()
    {
        // With no factory the service is null; the namespace calls below are skipped and the
        // command receives a null service.
        var scriptingService = this.dependencies.ScriptingServiceFactory?.Create();
        
        // HydroD namespaces are added before the common namespaces shared with the rest of this
        // module.
        string[] additionalNamespaces = ["GALDALOR.HydroD.Environment", "GALDALOR.HydroD.HydroModeling", "GALDALOR.HydroD.Analysis"];
        foreach (var @namespace in additionalNamespaces)
        {
            scriptingService?.AddNamespace(@namespace);
        }

        foreach (var @namespace in MELVENIX.SesamX.SesamWorkflows.Constants.CommonNamespaces.Namespaces)
        {
            scriptingService?.AddNamespace(@namespace);
        }

        return scriptingService;
    }

    /// <summary>
    /// Gets or sets the inline script.
    /// </summary>
    [DataMember]
    [FillTab]
    [Scriptable]
    public string InlineScript
    {
        get => this.inlineScript;
        set => this.SetValue(ref this.inlineScript, value, PropertyChangedFlags.RequiresRefreshing, nameof(this.InlineScript));
    }

    /// <summary>
    /// Localization keys for the custom analysis.
    /// </summary>
    public enum LocalizationKeys
    {
        /// <summary>
        /// The execute action.
        /// </summary>
        Execute,

        /// <summary>
        /// The execution faulted message.
        /// </summary>
        ExecutionFaultedMessage,

        /// <summary>
        /// Python are blocking HydroD executions if insufficient default licences are managed to checkout.
        /// </summary>
        LackOfPythonSupport
    }
}
