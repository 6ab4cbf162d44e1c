/*
 * Contract describing how a result point is read: formulation dimension, action, area, element
 * side and method, all of them CoreDefinitions types. The alias pins Action to the CoreDefinitions
 * nested type.
 */
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using Action = MELVENIX.Sesam.SifApi.Core.CoreDefinitions.Action;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementResultPointInterpretation
    {
        SesamFiniteElementTypeDimension Formulation { get; }

        Action Action { get; }

        Area Area { get; }

        ElementSide Side { get; }

        Method Method { get; }
    }
}
