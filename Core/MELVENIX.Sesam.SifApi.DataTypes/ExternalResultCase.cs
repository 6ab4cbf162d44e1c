/*
 * Exposes a result-case reference record, which the Rdresref base parses, under the
 * IExternalResultCase property names.
 */
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [DebuggerDisplay("InternalResultCaseReferenceNumber = {InternalResultCaseReferenceNumber}   RunNumber = {RunNumber}   ExternalResultCaseIdentificationNumber = {ExternalResultCaseIdentificationNumber}   SesamCalculationTypeNumber = {SesamCalculationTypeNumber}   ComplexResults = {ComplexResults}")]
    public class ExternalResultCase : Rdresref, IExternalResultCase
    {
        public ExternalResultCase(double[] data) : base(data)
        {
        }

        #region Implement IExternalResultCase
        public int InternalResultCaseReferenceNumber => Ires;
        public int RunNumber => Irno;
        public int ExternalResultCaseIdentificationNumber => Ieres;
        public int SesamCalculationTypeNumber => Icalty;
        /// <summary>
        /// Only an Icompl of exactly 1 counts as complex. A value of 0, 2 or any other number gives
        /// false.
        /// </summary>
        public bool ComplexResults => Icompl == 1;
        #endregion
    }
}
