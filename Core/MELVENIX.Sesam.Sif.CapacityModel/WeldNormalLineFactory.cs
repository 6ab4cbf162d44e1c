/*
 * Builds WeldNormalLine objects behind their interfaces. Overloads without an angle pass 0
 * degrees. All three overloads that take a direction use basic sectors and a normalized direction.
 * CreateTransformation returns the same type, seen as IWeldNormalLineTransformation. The points
 * overload passes the method through and throws unless given exactly two points.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public static class WeldNormalLineFactory
    {
        public static IWeldNormalLineTransformation CreateTransformation( string name, double[] direction )
        {
            return new WeldNormalLine(  name, 0.0, direction );
        }

        public static IWeldNormalLine Create( string name, double[] direction )
        {
            return new WeldNormalLine( name, 0.0, direction );
        }

        public static IWeldNormalLine Create( string name, double degAngle, double[] direction )
        {
            return new WeldNormalLine( name, degAngle, direction );
        }

        public static IWeldNormalLine Create( CoreDefinitions.SesamFatigueSectorMethod method, string name, double degAngle, List<Point> points )
        {
            return new WeldNormalLine( method, name, degAngle, points );
        }
    }
}
