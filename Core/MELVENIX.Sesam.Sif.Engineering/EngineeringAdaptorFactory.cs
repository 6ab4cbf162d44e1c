/*
 * Builds an EngineeringAdaptor and returns it as IEngineeringAdaptor. It can be built either from
 * explicit result and component lists or from an existing element result, whose lists and result
 * point definition are reused.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Engineering
{
    public static class EngineeringAdaptorFactory
    {
        public static IEngineeringAdaptor Create(SesamFiniteElementType elementType, List<PairList<double>> results, List<FiniteElementResultDescription> components)
        {
            return new EngineeringAdaptor(elementType, results, components);
        }
        /// <summary>
        /// Unlike the list overload, which leaves Rdpoints null, this one copies Rdpoints from the
        /// given result.
        /// </summary>
        public static IEngineeringAdaptor Create(SesamFiniteElementType elementType, IFiniteElementResult finiteElementResult)
        {
            return new EngineeringAdaptor(elementType, finiteElementResult);
        }
    }
}
