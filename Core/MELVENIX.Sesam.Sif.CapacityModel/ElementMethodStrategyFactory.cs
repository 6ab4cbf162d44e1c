/*
 * Maps the requested element method to a new strategy. Screening2D gets only the principal stress
 * selector. MaxPrincipal gets both the selector and the axis selection monitor. Any other value
 * throws ArgumentOutOfRangeException. Both optional arguments default to null and are passed on
 * unchanged.
 */
using System;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Default factory for element-method strategies.
    /// </summary>
    public static class ElementMethodStrategyFactory
    {
        /// <summary>
        /// Creates the requested element-method strategy.
        /// </summary>
        public static IElementMethodStrategy Create(
            SesamFatigueCheckPointElementMethod method,
            IPrincipalStressSelector? principalStressSelector = null,
            IAxisSelectionMonitor? axisSelectionMonitor = null)
        {
            // Each call builds a fresh strategy, so no instance is shared between callers.
            return method switch
            {
                SesamFatigueCheckPointElementMethod.Screening2D => new Screening2DStrategy(principalStressSelector),
                SesamFatigueCheckPointElementMethod.MaxPrincipal => new MaxPrincipalStressStrategy(principalStressSelector, axisSelectionMonitor),
                _ => throw new ArgumentOutOfRangeException(nameof(method), method, "Unknown element method strategy.")
            };
        }
    }
}
