namespace GALDALOR.Commons.Mathematics
{
    /// <summary>
    /// Interpolation methods used in interpolation routines
    /// </summary>
    public enum InterpolationMethod
    {
        /// <summary>
        /// Linear interpolation
        /// </summary>
        Linear,
        /// <summary>
        /// Cubic spline interpolation
        /// </summary>
        CubicSpline
    }
}
