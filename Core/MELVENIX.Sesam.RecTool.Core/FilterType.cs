namespace MELVENIX.Sesam.RecTool.Core
{
    /// <summary>
    /// Defines the different FilterTypes that are known.
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// No filter defined.
        /// </summary>
        None = 0,

        /// <summary>
        /// A low-pass filter with a user defined cut-off frequency.
        /// </summary>
        LowPassUserDefined = 1,

        /// <summary>
        /// A low-pass filter with a motion backing cut-off frequency.
        /// </summary>
        LowPassFromMotion = 2,

        // The names the messages switch on.
        Fixed = LowPassUserDefined,
        Automatic = LowPassFromMotion,
    }
}
