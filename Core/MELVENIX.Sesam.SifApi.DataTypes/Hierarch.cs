using System;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes 
{
    /// <summary>
    /// HIERARCH card
    /// <para>
    /// W HH'BBB. HIERARCHY DEFINITION
    /// Read sets of hierarchically ordered properties and loadcasesets.
    /// The datafields are:
    /// 0 IHREF NODNR(IHREF)
    /// 1 ISELTY SELTYP
    /// 2 INDSEL NODNR(INDSEL)
    /// 3 ISLEVL NODNR(ISLEVL)
    /// 4 ITREF NODNR(ITREF)
    /// 5 IHPREF NODNR(IHPREF)
    /// 6 NSUB SUBCNT
    /// 7..8+NSUB-1 IHSREF(*) NODNR(IHSREF)(*)
    /// </para>
    /// </summary>
    [Serializable]
    public class Hierarch : Card
    {
        public Hierarch() : base("HIERARCH")
        {
        }
        /// <summary>
        /// HIEREARCH Index of parent node
        /// </summary>
        public Int32 Ihpref { get; protected set; }
        /// <summary>
        /// HIERARCH Hierarchy reference, index of the node reference
        /// </summary>
        public Int32 Ihref { get; protected set; }
        /// <summary>
        /// HIERARCH Hierarchy subclass references
        /// </summary>
        public Int32[] Ihsref { get; protected set; }
        /// <summary>
        /// HIERARCH Index of the nodal element of the reference element
        /// </summary>
        public Int32 Indsel { get; protected set; }
        /// <summary>
        /// HIERARCH Selected element type
        /// </summary>
        public Int32 Iselty { get; protected set; }
        /// <summary>
        /// HIERARCH LC-set level: 1-Result,2-Superel.,3-StaticLoad,4-Mass,5-SuperT1,6-StcLoadSet,7-MastCase,8-External mass
        /// </summary>
        public Int32 Islevl { get; protected set; }
        /// <summary>
        /// HIERARCH Transformation reference, index of the transformation to determine displacements and boundary conditions
        /// </summary>
        public Int32 Itref { get; protected set; }
        /// <summary>
        /// HIERARCH Number of subclasses
        /// </summary>
        public Int32 Nsub { get; protected set; }

        public override void Initialize(double[] dataArray)
        {
            // Element 0 holds the field count that GetLfData later uses to size its output, so it
            // must count every value on the card, including the NSUB subclass references.
            Nfield = (int)dataArray[0];
            Ihref = (int)dataArray[1];
            Iselty = (int)dataArray[2];
            Indsel = (int)dataArray[3];
            Islevl = (int)dataArray[4];
            Itref = (int)dataArray[5];
            Ihpref = (int)dataArray[6];
            // NSUB decides how many trailing values are read, and the subclass references start at
            // index 8. For example, NSUB = 3 reads indices 8, 9 and 10, so the array must hold at
            // least 8 + NSUB values.
            Nsub = (int)dataArray[7];
            // When NSUB is zero this gives an empty array, not null, so GetLfData's loop runs zero
            // times.
            Ihsref = new int[Nsub];
            for (int i = 0; i < Nsub; i++)
                Ihsref[i] = (int)dataArray[8 + i];
        }

        public override void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException("Hierarch.InitializeSif()");
        }

        public override double[] GetLfData()
        {
            // The output is sized from the stored Nfield, not from 8 + Nsub. If Nfield is smaller
            // than 8 + Nsub, the writes below run past the end of the array.
            double[] data = new double[Nfield];
            // The field order here mirrors Initialize, so a card read and then written comes out
            // in the same layout.
            data[0] = Nfield;
            data[1] = Ihref;
            data[2] = Iselty;
            data[3] = Indsel;
            data[4] = Islevl;
            data[5] = Itref;
            data[6] = Ihpref;
            data[7] = Nsub;
            for (int i = 0; i < Nsub; i++)
                data[8 + i] = Ihsref[i];

            return data;
        }

        public override double[] GetSifDataArray()
        {
            throw new NotImplementedException("Hierarch.GetSifDataArray()");
        }

    }
}
