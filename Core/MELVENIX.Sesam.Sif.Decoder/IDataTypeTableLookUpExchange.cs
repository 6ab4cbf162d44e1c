namespace MELVENIX.Sesam.Sif.Decoder
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides valuse for a data type name.
    /// </summary>
    /// <remarks>Is usede for the metadata.</remarks>
    internal interface IDataTypeTableLookUpExchange
    {
        /// <summary>
        /// Gets firststIndexIncrement.
        /// </summary>
        List<int> FirstIndexIncrements { get; }

        /// <summary>
        /// Gets secondIndexIncrement.
        /// </summary>
        List<int> SecndIndexIncrements { get; }

        /// <summary>
        /// Gets thirdIndexIncrement.
        /// </summary>
        List<int> ThirdIndexIncrements { get; }
    }
}
