using System.Collections.Generic;
using MELVENIX.One.Workflow.CommandModel.ExecutableCommands;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    /// <summary>Builds the commands of the unit nodal load analysis.</summary>
    public interface INodalLoadsCommandBuilder
    {
        IExecutableCommand GetNodalLoadsExecutableCommand(IUnitResponseAnalysis analysis, int[] externalNodeNumbers, string simaForcePath, string bladedPosPath, int[] crossSectionTypes, SharedContext sharedContext);
    }

    /// <summary>Builds the commands of the unit line load analysis.</summary>
    public interface ILineLoadsCommandBuilder
    {
        IExecutableCommand GetLineLoadsExecutableCommand(IUnitResponseAnalysis analysis, int[] crossSectionTypes, SharedContext sharedContext);
    }

    /// <summary>Builds the commands of the unit pressure (diffraction and radiation) analyses that the run options select.</summary>
    public interface IPressureLoadsCommandBuilder
    {
        List<IExecutableCommand> GetPressureLoadExecutableCommands(IUnitResponseAnalysis analysis, SharedContext sharedContext, RunOptions runOptions = RunOptions.All);
    }
}
