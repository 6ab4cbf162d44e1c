/*
 * Picks the screening strategy for an element screening method, returning Screening2DStrategy for
 * PrincipalStress2D and MaxPrincipalStressStrategy for MaximumPrincipalStress.
 */
using System;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    public static class ElementScreeningMethodStrategyFactory
    {
        /// <summary>
        /// Each call returns a new instance, and any other enum value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static IElementScreeningMethodStrategy Create(SesamFatigueCheckPointElementMethod method) =>
            method switch
            {
                SesamFatigueCheckPointElementMethod.PrincipalStress2D => new Screening2DStrategy(),
                SesamFatigueCheckPointElementMethod.MaximumPrincipalStress => new MaxPrincipalStressStrategy(),
                _ => throw new ArgumentOutOfRangeException(nameof(method), method, "Unsupported element screening method.")
            };
    }
}
