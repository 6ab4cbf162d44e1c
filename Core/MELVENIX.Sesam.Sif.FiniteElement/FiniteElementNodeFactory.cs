using System.Collections.Generic;

using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement;

/// <summary>
/// This class contains a factory for creating FiniteElementNode instances
/// </summary>
public static class FiniteElementNodeFactory
{
    /// <summary>
    /// This method provides finite element node instances
    /// </summary>
    /// <param name="gnode">The GNODE card</param>
    /// <param name="gcoord">The GCOORD card</param>
    /// <param name="gelth">The GELTH card</param>
    /// <param name="listOfBntrcos">List of BNTRCOS cards</param>
    /// <returns>A FiniteElementNode instance</returns>
    public static IFiniteElementNode Create(INodalSpecification gnode, INodalCoordinates gcoord,
        INodalThickness? gelth = null, List<INodalTransformation>? listOfBntrcos = null)
    {
        return new FiniteElementNode(gnode, gcoord, gelth, listOfBntrcos);
    }
}
