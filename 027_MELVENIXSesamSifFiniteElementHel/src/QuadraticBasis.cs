/*
 * Gives the ten quadratic functions of a tetrahedron, four corner ones followed by six edge ones,
 * and their gradients. All of them are built on the barycentric weight n1 = 1 - X - Y - Z. The
 * order of entries must match between N and DNr, because the base routines pair entry i of both
 * lists with node i.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.FiniteElement.Helper
{
    public class QuadraticBasis : BasisFunctions
    {
        public QuadraticBasis(CoreDefinitions.SesamFiniteElementType elementType)
            : base(elementType)
        { }

        public override void N(out List<double> basis, Point xi)
        {
            // This is the shared fourth barycentric weight. At xi = (0.5, 0, 0) it is 0.5, so
            // every corner term is 0 and the edge term 4·n1·X is 1.
            var n1 = 1.0 - xi.X - xi.Y - xi.Z;

            basis = new List<double>
                   {
                        n1 * (2.0 * n1 - 1.0),
                        xi.X * (2.0 * xi.X - 1.0),
                        xi.Y * (2.0 * xi.Y - 1.0),
                        xi.Z * (2.0 * xi.Z - 1.0),
                        4.0 * n1 * xi.X,
                        4.0 * xi.X * xi.Y,
                        4.0 * n1 * xi.Y,
                        4.0 * n1 * xi.Z,
                        4.0 * xi.Y * xi.Z,
                        4.0 * xi.X * xi.Z
                    };
        }

        public override void DNr(out List<double[]> dbasis, Point xi)
        {
           // Each row holds the X, Y and Z derivatives of the matching N entry. Row 0 is -(4·n1 -
           // 1) in every direction, because n1 falls by one per unit of X, Y or Z.
           dbasis = new List<double[]>
                   {
                        new[] { -3.0 + 4.0 * xi.X + 4.0 * xi.Y + 4.0 * xi.Z,-3.0 + 4.0 * xi.X + 4.0 * xi.Y + 4.0 * xi.Z, -3.0 + 4.0 * xi.X + 4.0 * xi.Y + 4.0 * xi.Z},
                        new[] {4.0 * xi.X - 1.0, 0.0, 0.0}, 
                        new[] {0.0, 4.0 * xi.Y - 1.0, 0.0}, 
                        new[] {0.0, 0.0, 4.0 * xi.Z - 1.0}, 
                        new[] {4.0 - 8.0 * xi.X - 4.0 * xi.Y - 4.0 * xi.Z, -4.0 * xi.X, -4.0 * xi.X },  
                        new[] {4.0 * xi.Y, 4.0 * xi.X, 0.0},  
                        new[] {-4.0 * xi.Y, 4.0 - 4.0 * xi.X - 8.0 * xi.Y - 4.0 * xi.Z, -4.0 * xi.Y }, 
                        new[] {-4.0 * xi.Z, -4.0 * xi.Z, 4.0 - 4.0 * xi.X - 4.0 * xi.Y - 8.0 * xi.Z }, 
                        new[] {0.0, 4.0 * xi.Z, 4.0 * xi.Y}, 
                        new[] {4.0 * xi.Z, 0.0, 4.0 * xi.X } 
                   };
        }
    }
}
