/*
 * Declares buckling check input, made of a material factor, a buckling support type directive and
 * a flag for running the simplified check.
 */
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Assign;
using MELVENIX.Sesam.Core.Jnl.Uls.Directives.Define;
using MELVENIX.Sesam.Core.Messages;
using MELVENIX.Sesam.Core.Workflow.Sestra.CapacityModel;
using MELVENIX.Sesam.Core.Workflow.Sestra.ElementMapping;
using MELVENIX.Sesam.Core.Workflow.Sestra.Jnl;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    public interface IBucklingCheckInput
    {
        MaterialFactorDirective MaterialFactor { get; }
        BucklingSupportTypeDirective BucklingSupportTypeDirective { get; }
        bool RunSimplifiedCheck { get; }
    }

    /// <summary>
    /// Chooses the plate effective width method from the ULS JNL workflow data; it is visible only
    /// inside this assembly.
    /// </summary>
    internal interface IEffectiveWidthMethodResolver
    {
        MELVENIX.Sesam.CodeCheck.Plates.CommonEnums.EffectiveWidthMethod Resolve(UlsJnlWorkflowData workflowData);
    }
}
