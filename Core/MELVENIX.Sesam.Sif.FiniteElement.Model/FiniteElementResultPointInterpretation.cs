/*
 * Holds one immutable description of how a finite element result point is read: its formulation
 * dimension, action, area, element side and method. All five values are set once in the
 * constructor and exposed as read-only properties. The static factory only forwards its five
 * arguments to that constructor, so callers get the interface type without naming the concrete
 * class.
 */
using System;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model
{
    public class FiniteElementResultPointInterpretation : IFiniteElementResultPointInterpretation
    {
        public FiniteElementResultPointInterpretation(SesamFiniteElementTypeDimension formulation,
            CoreDefinitions.Action action, Area area, ElementSide side, CoreDefinitions.Method method)
        {
            Formulation = formulation;
            Action = action;
            Area = area;
            Side = side;
            Method = method;
        }

        public SesamFiniteElementTypeDimension Formulation { get; }
        public CoreDefinitions.Action Action { get; }
        public Area Area { get; }
        public ElementSide Side { get; }
        public CoreDefinitions.Method Method { get; }
    }

    /// <summary>
    /// Returns the interface type; both interpreter methods in this namespace build their results
    /// through this one call.
    /// </summary>
    public static class FiniteElementResultPointInterpretationFactory
    {
        public static IFiniteElementResultPointInterpretation Create(SesamFiniteElementTypeDimension formulation,
            CoreDefinitions.Action action, Area area, ElementSide side, CoreDefinitions.Method method)
        {
            return new FiniteElementResultPointInterpretation(formulation, action, area, side, method);
        }
    }
}
