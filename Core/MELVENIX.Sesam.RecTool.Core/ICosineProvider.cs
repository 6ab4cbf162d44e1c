namespace MELVENIX.Sesam.RecTool.Core
{
    /// <summary>
    /// Provides access to the sine and cosine functions.
    /// </summary>
    public interface ICosineProvider
    {
        /// <summary>
        /// Computes the cosine.
        /// </summary>
        /// <param name="x">Angle value.</param>
        /// <returns>Cosine of angle x.</returns>
        double Cos(double x);

        /// <summary>
        /// Computes the sine.
        /// </summary>
        /// <param name="x">Angle value.</param>
        /// <returns>Sine of angle x.</returns>
        double Sin(double x);

        /// <summary>
        /// Computes the sine and cosine.
        /// </summary>
        /// <param name="x">Angle value.</param>
        /// <param name="sin">Output of the sine of angle x.</param>
        /// <param name="cos">Output of the cosine of angle x.</param>
        void SinCos(double x, out double sin, out double cos);
    }
}
