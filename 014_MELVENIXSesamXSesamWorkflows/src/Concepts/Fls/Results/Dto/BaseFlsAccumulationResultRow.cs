/*
 * Common fields of one accumulated fatigue result row: load case, check point id, optional plate
 * side and damage.
 */
using GALDALOR.Sesam.Commons.ConceptCore;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;

public abstract class BaseFlsAccumulationResultRow : WorkspaceObjectSlimAttachDetachNotifications
{
    public string LoadCase { get; set; }

    public int CheckPointId { get; set; }

    public string? PlateSide { get; set; }

    public double Damage { get; set; }
}
