/*
 * Describes a screening strategy with two principal stresses per result point: it reports that a
 * second principal stress exists, names a damage column for each stress, and yields two CSV
 * headers per point.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

internal sealed class Screening2DStrategy : IElementScreeningMethodStrategy
{
    public int PrincipalStressCountPerResultPoint => 2;
    public bool HasSecondPrincipalStress => true;
    public string PrimaryDamageHeaderText => "First principal stress induced damage";
    public string SecondaryDamageHeaderText => "Second principal stress induced damage";

    /// <summary>
    /// For result point 7 this yields "p1_7" and then "p2_7", which matches the count of two per
    /// point.
    /// </summary>
    public IEnumerable<string> GetCsvPrincipalStressHeaders(int resultPointId)
    {
        yield return $"p1_{resultPointId}";
        yield return $"p2_{resultPointId}";
    }
}
