using MELVENIX.Sesam.CodeCheck.Plates;
using MELVENIX.Sesam.Core.Workflow.Sestra.WorkflowBuilders;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

internal class EffectiveWidthMethodResolver : IEffectiveWidthMethodResolver
{
    /// <summary>
    /// Get the effective width method from the JNL data. The method is specified on an EFFWIDTH  directive.
    /// </summary>
    /// <returns>The notation of the effective width method. If the EFFWIDTH directive is absent from JNL the method defaults to 'MELVENIX_RP_C201_3_1_009'.</returns>
    public MELVENIX.Sesam.CodeCheck.Plates.CommonEnums.EffectiveWidthMethod Resolve(UlsJnlWorkflowData workflowData)
    {
        // The numeric method value is cast straight to the enum, so it must match an existing enum
        // value; otherwise the cast gives a value with no named member.
        return workflowData.EffectiveWidthMethodDirectiveIsAssigned ?
                (CommonEnums.EffectiveWidthMethod)workflowData.EffectiveWidthMethod.Method
                : CommonEnums.EffectiveWidthMethod.Method1;
    }
}
