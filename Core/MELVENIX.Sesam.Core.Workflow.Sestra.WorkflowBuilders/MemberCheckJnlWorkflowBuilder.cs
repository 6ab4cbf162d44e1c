/*
 * Turns a sequence of journal commands into analysis network nodes for member checks. Define,
 * Select and File commands only store directives and an opened file on one MemberCheckRunBuilder.
 * Each Run command that carries a member check directive then asks that builder for nodes, passing
 * a shared state that is cleared once the run's nodes have been consumed. Every step is a lazy
 * iterator, so directives are recorded and runs are counted only as the caller enumerates
 * BuildWorkflow, one command at a time in order.
 */
using MELVENIX.Sesam.Core.Actions;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Run;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Select;
using MELVENIX.Sesam.Core.Workflow.Network;
using MELVENIX.Sesam.Core.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;

public class MemberCheckJnlWorkflowBuilder : IJnlWorkflowBuilder, IDisposable
{
    /// <summary>
    /// Directives recorded on this builder stay set for every later run until a later command
    /// replaces them.
    /// </summary>
    private readonly MemberCheckRunBuilder memberCheckRunBuilder;
    private readonly UlsSharedWorkflowState sharedState;
    private readonly string workingDirectory;
    private readonly string codeCheckDataFilePath;
    private bool disposed;

    public MemberCheckJnlWorkflowBuilder(string workingDirectory, MELVENIX.Sesam.Core.Messages.ResultOutputConfiguration outputConfiguration, string codeCheckDataFilePath = "")
    {
        this.workingDirectory = workingDirectory;
        this.codeCheckDataFilePath = codeCheckDataFilePath ?? string.Empty;
        sharedState = new UlsSharedWorkflowState
        {
            OutputConfiguration = outputConfiguration
        };
        // Construction may throw FileNotFoundException when no code check tool can be located,
        // because the run builder's default service host resolves the tool path as it is created.
        this.memberCheckRunBuilder = new MemberCheckRunBuilder(workingDirectory, this.codeCheckDataFilePath);
    }

    /// <summary>
    /// Runs are counted inside the lazily enumerated build, so this reflects only the runs whose
    /// nodes have been requested so far.
    /// </summary>
    public int NumberOfMemberCheckRuns => memberCheckRunBuilder.NumberOfRuns;

    public IEnumerable<IAnalysisNetworkNode> BuildWorkflow(IEnumerable<IExecutionAction> commands)
    {
        foreach (var command in commands)
        {
            // Process can return null placeholders from the storing commands, and its signature
            // allows a null sequence; FilterValidNodes drops both.
            foreach (var node in FilterValidNodes(this.Process(command)))
            {
                yield return node; 
            }          
        }
    }

    public void Dispose()
    {      
        if (disposed)
        {
            return;
        }
        disposed = true;
        memberCheckRunBuilder?.Dispose();        
        GC.SuppressFinalize(this);
    }

    private IEnumerable<IAnalysisNetworkNode> FilterValidNodes(IEnumerable<IAnalysisNetworkNode>? nodes)
    {
        if (nodes == null)
        {
            yield break;
        }

        foreach (var node in nodes)
        {
            if (node != null)
            {
                yield return node;
            }
        }
    }

    private IEnumerable<IAnalysisNetworkNode>? Process(IExecutionAction command)
    {
        return command switch
        {
            Define defineCommand => ParseDefineCommand(defineCommand),
            Select selectCommand => ParseSelectCommand(selectCommand),
            MELVENIX.Sesam.Core.Actions.File fileCommand => ParseFileCommand(fileCommand),
            Run runCommand => ParseRunCommand(runCommand),
            _ => NoNodes()
        };
    }

    private IEnumerable<IAnalysisNetworkNode> NoNodes()
    {
        yield break;
    }

    private IEnumerable<IAnalysisNetworkNode> ParseFileCommand(MELVENIX.Sesam.Core.Actions.File fileCommand)
    {
        // Only an OpenFile directive of the SinDirectAccess type is kept; any other file directive
        // is ignored, and a file kept earlier stays in place.
        if (fileCommand.Directive is Sesam.Core.FatigueAnalysis.Directives.File.OpenFile fileToBeSelected)
        {
            if (fileToBeSelected.FileType == Core.FatigueAnalysis.Directives.File.FileType.SinDirectAccess)
            {
                memberCheckRunBuilder.OpenFile = fileToBeSelected;
            }
        }
        // This null placeholder makes the method an iterator, so the assignment above runs on the
        // first MoveNext; FilterValidNodes then removes the null.
        yield return null;
    }

    private IEnumerable<IAnalysisNetworkNode> ParseDefineCommand(Define defineCommand)
    {
        if (defineCommand.Directive is BeamSplitDirective directive)
        {
            memberCheckRunBuilder.BeamSplitDirective = directive;
            memberCheckRunBuilder.BeamSplitDirectiveIsDefined = true;
        }
        yield return null;
    }

    private IEnumerable<IAnalysisNetworkNode> ParseSelectCommand(Select selectCommand)
    {
        if (selectCommand.Directive is CodeOfPracticeDirective directive)
        {
            memberCheckRunBuilder.CodeOfPracticeDirective = directive;
            memberCheckRunBuilder.CodeOfPracticeDirectiveIsSelected = true;
        }
        yield return null;
    }

    private IEnumerable<IAnalysisNetworkNode> ParseRunCommand(Run runCommand)
    {
        // Run commands for other checks yield nothing and leave the shared state as it is.
        if (runCommand.Directive is not MemberCheckRunDirective runDirective)
        {
            yield break;
        }
        memberCheckRunBuilder.MemberCheck = runDirective;
        foreach (var node in memberCheckRunBuilder.Build(sharedState))
        {
            yield return node;
        }
        // This runs only after the caller has consumed every node of this run; a caller that stops
        // enumerating early skips the reset.
        sharedState.ClearSharedDirectives();
    }
}
