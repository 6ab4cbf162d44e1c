/*
 * Enumerates condition kinds; Speed is its only member, valued 1.
 */
namespace GALDALOR.Sesam.Commons.IO.Hydro;

public enum ConditionType
{
    Speed = 1,
}
