/*
 * Holds one element's stress results for a result case, parsed by the RvElementResults base under
 * the record name RVSTRESS. It keeps the result-point definition, coordinates and component
 * definition it was built from, so callers can interpret the values without looking them up again.
 */
using System.Diagnostics;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [DebuggerDisplay("Nfield = {Nfield}   ResultCaseNumber = {ResultCaseNumber}   ElementNumber = {ElementNumber}   Irpalt = {Irpalt}   Idresult = {Idresult}   Icompl = {Icompl}   Nsp = {Nsp}   Lenrec = {Lenrec}")]
    public class StressResults : RvElementResults, IElementStressResult
    {
        /// <summary>
        /// The base receives rdpoints.Nrp and rdstress.NumberOfStressComponents. For example, 4
        /// result points and 6 components reach it as 4 and 6 alongside data. Both are read in the
        /// base call, so a null rdpoints or rdstress throws before any parsing.
        /// </summary>
        public StressResults(bool complex, double[] data, IElementResultPointDefinition rdpoints, IElementResultPointCoordinates rdielcor, IStressComponentDefinition rdstress) : base(complex, rdpoints.Nrp, rdstress.NumberOfStressComponents, data, "RVSTRESS")
        {
            // Complex is kept here as well as passed to the base, and the three definitions are
            // stored as given.
            Complex = complex;
            ElementResultPointDefinition = rdpoints;
            ElementResultPointCoordinates = rdielcor;
            StressComponentDefinition = rdstress;
        }

        #region Implement IElementStressResult
        public int ElementNumber => Iielno;
        public int ResultCaseNumber => Ires;
        public bool Complex { get; }
        public IElementResultPointDefinition ElementResultPointDefinition { get; }
        public IElementResultPointCoordinates ElementResultPointCoordinates { get; }
        public IStressComponentDefinition StressComponentDefinition { get; }
        #endregion
    }
}
