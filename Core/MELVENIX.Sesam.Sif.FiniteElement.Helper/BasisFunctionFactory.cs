/*
 * Maps an element type to the basis class that serves it and passes the type on, so the base
 * constructor can look up the node, function and dimension counts. Several type names share one
 * class. Types listed without a class fall through to the exception.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public static class BasisFunctionFactory
    {
    #region Methods (1) 

    // Public Methods (1) 

        public static IBasisFunctions Create(CoreDefinitions.SesamFiniteElementType elementType)
        {
            // The returned object leaves its SesamFiniteElementType property unassigned. Its node
            // permutation therefore stays the identity until a caller sets that property.
            switch (elementType)
            {
                case CoreDefinitions.SesamFiniteElementType.HermiteBeam1d: case CoreDefinitions.SesamFiniteElementType.HermiteOneDim:
                    return new HermiteBasisOneDim(elementType);
                case CoreDefinitions.SesamFiniteElementType.LinearBeam1d: case CoreDefinitions.SesamFiniteElementType.LinearOneDim:
                    return new LinearBasisOneDim(elementType);
                case CoreDefinitions.SesamFiniteElementType.QuadraticBeamShell1d: case CoreDefinitions.SesamFiniteElementType.BTSS:
                    return new QuadraticBasisOneDim(elementType);
                // All of these types use the four barycentric functions; with xi.Z = 0 the first
                // entry reduces to 1 - X - Y. GlobalPoints reads only the first
                // NumberOfBasisFunctions entries.
                case CoreDefinitions.SesamFiniteElementType.LinearTriangle2d: case CoreDefinitions.SesamFiniteElementType.CSTA: case CoreDefinitions.SesamFiniteElementType.FTRS: case CoreDefinitions.SesamFiniteElementType.FTAS: case CoreDefinitions.SesamFiniteElementType.THTS:
                case CoreDefinitions.SesamFiniteElementType.LinearShell3d:
                case CoreDefinitions.SesamFiniteElementType.LinearSolid3d:
                // The triangle set is reused for these types, so the node list passed later
                // must match the count that CoreDefinitions gives for each type.
                case CoreDefinitions.SesamFiniteElementType.LinearBeamShellTriangle3d:                
                    return new LinearBasis(elementType);
                // BiLinearBasis supplies four bilinear functions of X and Y on the square from -1
                // to 1 for each of these types.
                case CoreDefinitions.SesamFiniteElementType.BiLinearShell3d: case CoreDefinitions.SesamFiniteElementType.LQUA: case CoreDefinitions.SesamFiniteElementType.FQUS: case CoreDefinitions.SesamFiniteElementType.FQAS: case CoreDefinitions.SesamFiniteElementType.THQS:
                case CoreDefinitions.SesamFiniteElementType.LinearQuadrangle2d:
                case CoreDefinitions.SesamFiniteElementType.LinearSolid3dpenta:
                case CoreDefinitions.SesamFiniteElementType.LinearBeamShellQuadrangle3d:
                    return new BiLinearBasis(elementType);
                case CoreDefinitions.SesamFiniteElementType.QuadraticTriangle2d: case CoreDefinitions.SesamFiniteElementType.ILST:
                    return new QuadraticBasis(elementType);
                case CoreDefinitions.SesamFiniteElementType.QuadraticTriangleShell: case CoreDefinitions.SesamFiniteElementType.SCTS:
                    return new QuadraticBasisShell(elementType);
                case CoreDefinitions.SesamFiniteElementType.QuadraticQuadrangle2d: case CoreDefinitions.SesamFiniteElementType.IQQE:
                    return new BiQuadraticBasis(elementType);
                // BiQuadraticBasisShell keeps the BiQuadraticBasis values and appends each
                // function value as a third entry of its derivative row.
                case CoreDefinitions.SesamFiniteElementType.QuadraticQuadrangleShell: case CoreDefinitions.SesamFiniteElementType.SCQS:
                     return new BiQuadraticBasisShell(elementType);
                // These types, like any value not listed, break out of the switch and reach the
                // exception below.
                case CoreDefinitions.SesamFiniteElementType.CubicTriangle2d:
                case CoreDefinitions.SesamFiniteElementType.QuarticTriangle2d:
                case CoreDefinitions.SesamFiniteElementType.CubicTriangleShell:
                case CoreDefinitions.SesamFiniteElementType.QuadraticSolid3d:
                case CoreDefinitions.SesamFiniteElementType.CubicSolid3d:
                case CoreDefinitions.SesamFiniteElementType.CubicBeamShell1d:
                default:
                    break;
            }
           
            throw new System.NotImplementedException($"BasisFunctionFactory.Create - unknown element type");
        }
    #endregion Methods (1) 
    }
}
