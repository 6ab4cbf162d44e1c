/*
 * Represents an axis-aligned box by its centre point and half-extents, and tests overlap and
 * containment against any IBound. Both tests rely on ComputeWandH, which gives the gap between the
 * two boxes on each axis.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    public static class OctFactory
    {
        public static IBound Create(int nodeNumber, double x, double y, double z, double xDim, double yDim, double zDim)
        {
            return new Oct(nodeNumber, x, y, z, xDim, yDim, zDim);
        }
    }
    public class Oct : IBound
    {
        private const double Eps = 0.000001;

        public Oct(int nodeNumber, double x, double y, double z, double xDim, double yDim, double zDim)
        {
            Centre = new Point(nodeNumber, x, y, z);
            XDimHalf = xDim / 2.0;
            YDimHalf = yDim / 2.0;
            ZDimHalf = zDim / 2.0;
        }

        public bool Intersects(IBound other)
        {
            double w;
            double h;
            double z;
            ComputeWandH(other, out w, out h, out z);
            // Overlap must be strict on all three axes, so boxes that only touch a face (gap 0) do
            // not intersect.
            return w < 0 && h < 0 && z < 0;
        }


        public bool Contains(IBound other)
        {
            double w;
            double h;
            double d;
            ComputeWandH(other, out w, out h, out d);
            // Half of the overlap, |w| / 2, is at least the other box's half-extent exactly when
            // the other box fits inside this one on that axis, with a relative slack of 1e-6. On
            // X: this box with centre 0, half 2 and another with centre 1, half 1 give w −2 and
            // halfW 1, so the other is contained. Moving the other's centre to 1.5 gives halfW
            // 0.75 < 1, so it is not.
            if (w < 0 && h < 0 && d < 0)
            {   // Intersets or contains
                double halfW = Math.Abs(w) / 2;
                double halfH = Math.Abs(h) / 2;
                double halfD = Math.Abs(d) / 2;
                double epsW = halfW * Eps;
                double epsH = halfH * Eps;
                double epsD = halfD * Eps;
                if (halfW <= (XDimHalf + epsW) && halfH <= (YDimHalf + epsH) && halfD <= (ZDimHalf + epsD)
                  && (halfW + epsW) >= other.XDimHalf && (halfH + epsH) >= other.YDimHalf && (halfD + epsD) >= other.ZDimHalf)
                {
                    return true;
                }
            }
            return false;
        }

        public void ComputeWandH(IBound other, out double w, out double h, out double z)
        {
            // Centre distance minus both half-extents: negative means overlap on that axis, zero
            // means touching, positive is the separation.
            w = Math.Abs(other.Centre.X - Centre.X) - XDimHalf - other.XDimHalf;
            h = Math.Abs(other.Centre.Y - Centre.Y) - YDimHalf - other.YDimHalf;
            z = Math.Abs(other.Centre.Z - Centre.Z) - ZDimHalf - other.ZDimHalf;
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
