/*
 * Creates FiniteElementStressAdapter instances behind IFiniteElementStressAdapter. One overload
 * builds the adapter from an element type plus a pair of standard result-point layer lists. The
 * other builds it from an element stress result specification. Both forward their arguments
 * unchanged along with the element check, check-point side and core context.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public static class FiniteElementStressAdapterFactory
    {
        /// <summary>
        /// The tuple's two lists are passed through as one argument; the adapter decides how the
        /// pair is used.
        /// </summary>
        public static IFiniteElementStressAdapter Create(
            SesamFiniteElementType elementType,
            SesamFatigueElementCheck elementCheck,
            SesamFatigueCheckPointSide fatigueCheckPointSide,
            (List<IResultPointLayer>, List<IResultPointLayer>) standardResultPoints,
            SesamCoreContext sesamCoreContext)
        {
            return new FiniteElementStressAdapter(elementType,
                                                  elementCheck,
                                                  fatigueCheckPointSide,
                                                  standardResultPoints,
                                                  sesamCoreContext);
        }

        /// <summary>
        /// Takes no element type or result-point lists; those come from the specification object
        /// inside the adapter.
        /// </summary>
        public static IFiniteElementStressAdapter Create(
            IElementStressResultSpecification finiteElementResultSpecification,
            SesamFatigueElementCheck elementCheck,
            SesamFatigueCheckPointSide fatigueCheckPointSide,
            SesamCoreContext sesamCoreContext)
        {
            return new FiniteElementStressAdapter(finiteElementResultSpecification,
                                                  elementCheck,
                                                  fatigueCheckPointSide,
                                                  sesamCoreContext);
        }
    }
}
