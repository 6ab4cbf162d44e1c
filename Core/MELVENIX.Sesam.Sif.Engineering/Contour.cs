/*
 * Holds a point, PointQ, and a list of points named Polygon; the empty constructor sets neither.
 */
using MELVENIX.Sesam.SifApi.Core;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.Engineering
{
    public class Contour
    {
        public Point PointQ;
        public List<Point> Polygon;

        public Contour()
        {
        }
    }
}
