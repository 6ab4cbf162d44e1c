/*
 * Two-valued enum: nodes are either user-specified or taken from SIMA force.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

public enum NodeSource
{
    UserSpecified,
    FromSimaForce
}
