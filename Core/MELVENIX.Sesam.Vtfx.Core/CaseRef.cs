/*
 * Pairs a case id with a model reference, and a default instance holds zero for both.
 */
namespace MELVENIX.Sesam.Vtfx.Core;

public struct CaseRef
{
    public int CaseId;
    public int ModelRef;
}
