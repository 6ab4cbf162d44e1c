namespace MELVENIX.Sesam.RecTool.Core
{
    /// <summary>
    /// Defines the different WindowFunctionTypes that are known.
    /// </summary>
    public enum WindowFunctionType
    {
        /// <summary>
        /// No window function defined.
        /// </summary>
        None = 0,

        /// <summary>
        /// The Tukey window function.
        /// </summary>
        Tukey = 1,

        /// <summary>
        /// The Planck window function.
        /// </summary>
        PlanckTaper = 2,

        /// <summary>
        /// The Hamming window function.
        /// </summary>
        Hamming = 3,

        /// <summary>
        /// The Hann window function.
        /// </summary>
        Hann = 4,

        /// <summary>
        /// The discrete prolate spheroidal sequence (Slepian) window: the input's default.
        /// </summary>
        DPSS = 5,

        // The names the Fourier helpers switch on.
        TukeyWindow = Tukey,
        PlanckTaperWindow = PlanckTaper,
        HammingWindow = Hamming,
        HannWindow = Hann,
    }
}
