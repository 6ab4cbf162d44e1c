/*
 * Two-dimensional counterpart of the 3D box bound: a rectangle in the XY plane with a zero Z
 * half-extent. Its overlap and containment tests ignore Z and use the same IBound members as the
 * 3D box.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public static class QuadFactory
    {
        public static IBound Create(int nodeNumber, double x, double y, double xDim, double yDim)
        {
            return new Quad(nodeNumber, x, y, xDim, yDim);
        }
    }
    public class Quad : IBound
    {
        private const double Eps = 0.000001;

        public Quad(int nodeNumber, double x, double y, double xDim, double yDim)
        {
            Centre = new Point(nodeNumber, x, y, 0);
            XDimHalf = xDim / 2.0;
            YDimHalf = yDim / 2.0;
            ZDimHalf = 0.0;
        }

        public bool Intersects(IBound other)
        {
            double w;
            double h;
            double z;
            ComputeWandH(other, out w, out h, out z);
            // Overlap must be strict in X and Y, so rectangles sharing an edge do not intersect,
            // and any Z offset is ignored.
            return w < 0 && h < 0;
        }


        public bool Contains(IBound other)
        {
            double w;
            double h;
            double z;
            ComputeWandH(other, out w, out h, out z);
            // The other bound must fit inside on both axes, within a relative slack of 1e-6. A
            // zero-size bound, such as a point, counts as contained only when it lies strictly
            // inside, because a point on the edge gives a gap of 0.
            if (w < 0 && h < 0)
            {   // Intersets or contains
                double halfW = Math.Abs(w) / 2;
                double halfH = Math.Abs(h) / 2;
                double epsW = halfW * Eps;
                double epsH = halfH * Eps;
                if (halfW <= (XDimHalf + epsW) && halfH <= (YDimHalf + epsH)
                  && (halfW + epsW) >= other.XDimHalf && (halfH + epsH) >= other.YDimHalf)
                {
                    return true;
                }
            }
            return false;
        }

        public void ComputeWandH(IBound other, out double w, out double h, out double z)
        {
            w = Math.Abs(other.Centre.X - Centre.X) - XDimHalf - other.XDimHalf;
            h = Math.Abs(other.Centre.Y - Centre.Y) - YDimHalf - other.YDimHalf;
            // Z is set to zero so the out value is always assigned.
            z = 0.0;
        }

        public double XDimHalf
        {
            get;
        }
        public double YDimHalf
        {
            get;
        }
        public double ZDimHalf
        {
            get;
        }
        public Point Centre
        {
            get;
        }
    }

}
