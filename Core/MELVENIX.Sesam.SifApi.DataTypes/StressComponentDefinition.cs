/*
 * Wraps a stress component definition card and exposes its definition number, component count and
 * component references through IStressComponentDefinition for use with stress results.
 */
using System.Diagnostics;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// The display shows only the first three entries of Icomp, whatever the component count is.
    /// </summary>
    [DebuggerDisplay("StressComponentDefinitionNumber = {StressComponentDefinitionNumber}   NumberOfStressComponents = {NumberOfStressComponents}   S_1 = {Icomp[0]}   S_2 = {Icomp[1]}   S_3 = {Icomp[2]}")]
    public class StressComponentDefinition : Rdstress, IStressComponentDefinition
    {
        /// <summary>
        /// All parsing is done by the base card class; this constructor adds nothing of its own.
        /// </summary>
        public StressComponentDefinition(double[] data) : base(data)
        {
        }

        #region Implement IStressComponentDefinition
        /// <summary>
        /// These properties expose the base card fields unchanged.
        /// </summary>
        public int StressComponentDefinitionNumber => CmpDefNum;
        /// <summary>
        /// StressResults multiplies this count by the result point count to split each RVSTRESS
        /// record, so it must match the record's data.
        /// </summary>
        public int NumberOfStressComponents => NumStrCmp;
        public RdstressCompRef[] StressComponents => Icomp;
        #endregion
    }
}
