/*
 * Maps an element screening method to the number of principal stress values each result point
 * carries, and rejects any other method with ArgumentOutOfRangeException.
 */
using System;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    public static class ElementScreeningMethodExtensions
    {
        /// <summary>
        /// PrincipalStress2D gives 2 values per result point and MaximumPrincipalStress gives 1.
        /// </summary>
        public static int PrincipalStressCountPerResultPoint(SesamFatigueCheckPointElementMethod method) =>
            method switch
            {
                SesamFatigueCheckPointElementMethod.PrincipalStress2D => 2,
                SesamFatigueCheckPointElementMethod.MaximumPrincipalStress => 1,
                _ => throw new ArgumentOutOfRangeException(nameof(method), method, "Unsupported element screening method."),
            };
    }
}
