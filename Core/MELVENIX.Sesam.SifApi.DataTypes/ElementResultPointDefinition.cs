/*
 * Exposes a result-point definition record, parsed by the Rdpoints base, under
 * IElementResultPointDefinition names. Its Ieltyp and Ijkdim feed coordinate parsing, and
 * StressResults uses its Nrp.
 */
using System;
using System.Diagnostics;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   ResultPointAlternative = {ResultPointAlternative}   ElementNumber = {ElementNumber}   Icoref = {Icoref}   Ieltyp = {Ieltyp}   Nrp = {Nrp}   Ijkdim = {Ijkdim}")]
    public class ElementResultPointDefinition : Rdpoints, IElementResultPointDefinition
    {
        public ElementResultPointDefinition(double[] data) : base(data)
        {
        }

        #region Implement IElementResultPointDefinition
        /// <summary>
        /// These two properties only rename the base fields.
        /// </summary>
        public int ElementNumber => Iielno;
        public int ResultPointAlternative => Irpalt;
        #endregion
    }
}
