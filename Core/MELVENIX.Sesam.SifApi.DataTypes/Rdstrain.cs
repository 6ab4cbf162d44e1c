using System;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    using System.Diagnostics;
    /// <summary>
    /// Result component definition for strains. Not in modelfile, but in the results file
    /// </summary>
    [Serializable]
    [DebuggerDisplay("CmpDefNum = {CmpDefNum}   NumStrCmp = {NumStrCmp}   S_1 = {Icomp[0]}   S_2 = {Icomp[1]}   S_3 = {Icomp[2]}")]
    public class Rdstrain : RdElementResults
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Rdstrain() : base(DataDeckTypes.RDSTRAIN)
        {
        }

        /// <summary>
        /// The codes for the strain component to be printed, according to CoreDefinitions.RdstrainCompRef
        /// </summary>
        public CoreDefinitions.RdstrainCompRef[] Icomp { get; protected set; }

        /// <summary>
        /// Returns the data of the card as LF data array, which is also the default representation of cards.
        /// </summary>
        /// <returns>The double array with the data.</returns>
        public override double[] GetLfData()
        {
            // Nfield must be at least 3 + NumStrCmp. The component codes follow the three header
            // fields one per slot, as integer enum values.
            var data = new double[Nfield];
            data[0] = Nfield;
            data[1] = CmpDefNum;
            data[2] = NumStrCmp;

            for (int i = 0; i < NumStrCmp; i++)
            {
                data[3 + i] = (int)Icomp[i];
            }
            return data;
        }

        /// <summary>
        /// Initialize all properties from a double array.
        /// </summary>
        /// <param name="dataArray">A double array containing the data of this instance.</param>
        public sealed override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            CmpDefNum = (int)dataArray[1];
            NumStrCmp = (int)dataArray[2];
            // The array length comes from the count field, not from Nfield. Any extra trailing
            // fields are ignored.
            Icomp = new CoreDefinitions.RdstrainCompRef[NumStrCmp];
            for (int comp = 0; comp < NumStrCmp; comp++)
            {
                Icomp[comp] = (CoreDefinitions.RdstrainCompRef)(int)dataArray[3 + comp];
            }
        }
    }   

}
