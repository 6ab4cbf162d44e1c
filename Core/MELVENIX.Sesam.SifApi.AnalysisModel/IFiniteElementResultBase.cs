/*
 * Base contract for element results: a settable list of PairList values, a list of component
 * descriptions and the result point definition.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementResultBase
    {
        List<PairList<double>> Results { get; set; }
        List<FiniteElementResultDescription> Components { get; }
        IElementResultPointDefinition Rdpoints { get; }
    }
}
