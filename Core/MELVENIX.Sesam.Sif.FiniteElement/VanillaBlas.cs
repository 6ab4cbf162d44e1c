namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// The plain BLAS level-1 routines the beam element code uses.
    /// </summary>
    public static class VanillaBlas
    {
        /// <summary>
        /// Dot product of n entries of x and y, taken with strides incx and incy from the start of
        /// each array.
        /// </summary>
        public static double DDOT(int n, double[] x, int incx, double[] y, int incy)
        {
            double sum = 0.0;
            for (int i = 0, ix = 0, iy = 0; i < n; i++, ix += incx, iy += incy)
                sum += x[ix] * y[iy];
            return sum;
        }
    }
}
