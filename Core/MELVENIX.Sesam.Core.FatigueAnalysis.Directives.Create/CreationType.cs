/*
 * Kinds of checkpoints to generate, returned by IFatigueCheckPoints.Type.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public enum CreationType
{
    HotspotCheck,
    ElementCheck,
}
