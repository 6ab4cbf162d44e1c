/*
 * Lazily turns one check point's damage lines into DamageResult records numbered 1, 2, 3 in list
 * order, ignoring trace numbers. Element 0 is the damage, and element 1 is the cycle count
 * truncated to int.
 */
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

internal static class DamageResultMapper
{
    internal static IEnumerable<DamageResult> GetDamageResults(int checkPointId, List<(int traceNumber, double[] damageAndCycles)> damageResults)
    {
        int resultPointNumber = 0;
        foreach ((_, var resultLine) in damageResults)
        {
            yield return new DamageResult()
            {
                CheckPointId = checkPointId,
                ResultPointNumber = ++resultPointNumber,
                Damage = resultLine[0],
                NumberOfCycles = (int)resultLine[1]
            };
        }
    }
}
