/*
 * Runs the structural analysis step by writing each property of its context to the console.
 */
using System.Linq;

using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.ExecutionModel;

public class StructuralAnalysisTask : ExecutableTaskBase<StructuralAnalysisContext>
{
    protected override void ExecuteTask(IScope scope, StructuralAnalysisContext data)
    {
        // Each property becomes a "Name: value" pair, pairs are separated by " | ", and null
        // values print as "null".
        var output = string.Join(" | ", data.GetType().GetProperties()
            .Select(p => $"{p.Name}: {p.GetValue(data) ?? "null"}"));
        System.Console.WriteLine(output);
    }
}
