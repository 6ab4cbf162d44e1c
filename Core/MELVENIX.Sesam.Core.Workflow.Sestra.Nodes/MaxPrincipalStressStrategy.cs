/*
 * Describes the 'mprstres' element screening method, which uses one principal stress per result
 * point and so has no second principal stress and no secondary damage header.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    using System.Collections.Generic;

    /// <summary>
    /// Strategy for maximum principal stress method, i.e., 'mprstres'.
    /// </summary>
    internal sealed class MaxPrincipalStressStrategy : IElementScreeningMethodStrategy
    {
        /// <inheritdoc />
        public int PrincipalStressCountPerResultPoint => 1;

        /// <inheritdoc />
        public bool HasSecondPrincipalStress => false;

        /// <inheritdoc />
        public string PrimaryDamageHeaderText => "Max principal stress induced damage";

        /// <inheritdoc />
        public string? SecondaryDamageHeaderText => null;

        /// <inheritdoc />
        public IEnumerable<string> GetCsvPrincipalStressHeaders(int resultPointId)
        {
            // One CSV column per result point; e.g. result point 3 gives the header p1_3.
            yield return $"p1_{resultPointId}";
        }
    }
}
