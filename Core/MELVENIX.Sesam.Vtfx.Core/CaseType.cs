/*
 * Lists case kinds. Other comes first, so default(CaseType) is Other.
 */
namespace MELVENIX.Sesam.Vtfx.Core;

public enum CaseType
{
    Other,
    TimeDomain,
    FrequencyDomain,
    MeshOnly
}
