using System;

namespace gh.CalcResults
{
    /// <summary>
    /// used for indicating or requesting the precision with which the Series values should be stored, downcast to a more precise representation in byte code as required
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Default is 0, so a member that was never set reads as Default rather than as a concrete
        /// precision.
        /// </summary>
        Default,
        Float32,
        Float64,
        Integer16,
        Integer32,
        Integer64,
        String
    };
}
