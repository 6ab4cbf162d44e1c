/*
 * Reads the RDFORCES force-result definition card: Nfield, CmpDefNum and NumStrCmp, then NumStrCmp
 * component codes cast to RdforcesCompRef. GetLfData writes the same layout back, and SIF handling
 * comes from RdElementResults.
 */
using System;
using System.Diagnostics;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("CmpDefNum = {CmpDefNum}   NumStrCmp = {NumStrCmp}   S_1 = {Icomp[0]}   S_2 = {Icomp[1]}   S_3 = {Icomp[2]}")]
    public class Rdforces : RdElementResults
    {
        public Rdforces()
            : base("RDFORCES")
        {
        }
        public CoreDefinitions.RdforcesCompRef[] Icomp { get; protected set; }

        public sealed override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            CmpDefNum = (int)dataArray[1];
            NumStrCmp = (int)dataArray[2];
            Icomp = new CoreDefinitions.RdforcesCompRef[NumStrCmp];
            for (int ii = 0; ii < NumStrCmp; ii++)
            {
                // The codes start at index 3, so NumStrCmp = 2 reads dataArray[3] and
                // dataArray[4].
                Icomp[ii] = (CoreDefinitions.RdforcesCompRef)(int)dataArray[3 + ii];
            }
        }

        public override double[] GetLfData()
        {
            // Nfield must be at least 3 + NumStrCmp for every code to fit in the buffer.
            double[] databuffer = new double[Nfield];
            databuffer[0] = Nfield;
            databuffer[1] = CmpDefNum;
            databuffer[2] = NumStrCmp;
            for (int ii = 0; ii < NumStrCmp; ii++)
            {
                databuffer[3 + ii] = (int)Icomp[ii];
            }
            return databuffer;
        }

    }
}
