/*
 * Holds one section geometry record as eleven numeric properties plus the inherited Geono, filling
 * them from either of two array layouts and writing them back in both. Initialize reads the LF
 * layout, where index 0 holds a field count. InitializeSif reads the SIF layout, which has no
 * count, so every index is one lower. GetLfData and GetSifDataArray produce those same two
 * layouts, so reading and then writing round-trips the values, apart from the int casts on counts.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   Bt = {Bt}   Tt = {Tt}   Bb = {Bb}   Tb = {Tb}   Sfy = {Sfy}   Sfz = {Sfz}   Nlobyt = {Nlobyt}   Nlobyb = {Nlobyb}   Nlobz = {Nlobz}")]
    public class Giorh : SectionGeometry
    {
        /// <summary>
        /// The record name reaches the base padded with spaces to eight characters.
        /// </summary>
        public Giorh() : base("GIORH   ")
        {
        }

        public override Gbeamg SectionParameters
        {
            get { throw new NotImplementedException("Giorh.SectionParameters -- not implemented."); }
        }

        /// <summary>
        /// Dimensions are stored exactly as read, with no unit conversion or range check.
        /// </summary>
        public double Hz { get; private set; }
        public double Ty { get; private set; }
        public double Bt { get; private set; }
        public double Tt { get; private set; }
        public double Bb { get; private set; }
        public double Tb { get; private set; }
        public double Sfy { get; private set; }
        public double Sfz { get; private set; }
        /// <summary>
        /// Counts are truncated from double on read and widened back to double on write, so 3.7
        /// comes back as 3.0.
        /// </summary>
        public int Nlobyt { get; private set; }
        public int Nlobyb { get; private set; }
        public int Nlobz { get; private set; }

        public override void Initialize(double[] dataArray)
        {
            // Fields up to index 9 are required and missing ones throw; the three trailing counts
            // default to 0 when absent.
            Geono = (int)dataArray[1];
            Hz = dataArray[2];
            Ty = dataArray[3];
            Bt = dataArray[4];
            Tt = dataArray[5];
            Bb = dataArray[6];
            Tb = dataArray[7];
            Sfy = dataArray[8];
            Sfz = dataArray[9];
            // Each count is checked against the length on its own, so an 11-element array sets
            // Nlobyt from index 10 and leaves Nlobyb and Nlobz at 0.
            Nlobyt = dataArray.Length > 10 ? (int)dataArray[10] : 0;
            Nlobyb = dataArray.Length > 11 ? (int)dataArray[11] : 0;
            Nlobz = dataArray.Length > 12 ? (int)dataArray[12] : 0;
        }


        public override void InitializeSif(double[] dataArray)
        {
            // Geono sits at index 0 here since the SIF layout has no leading count; with only 9
            // values all three counts stay 0.
            Geono = (int)dataArray[0];
            Hz = dataArray[1];
            Ty = dataArray[2];
            Bt = dataArray[3];
            Tt = dataArray[4];
            Bb = dataArray[5];
            Tb = dataArray[6];
            Sfy = dataArray[7];
            Sfz = dataArray[8];
            Nlobyt = dataArray.Length > 9 ? (int)dataArray[9] : 0;
            Nlobyb = dataArray.Length > 10 ? (int)dataArray[10] : 0;
            Nlobz = dataArray.Length > 11 ? (int)dataArray[11] : 0;
        }

        public override double[] GetLfData()
        {
            // Always writes all 13 fields, so counts defaulted on read are written back as
            // explicit zeros.
            return new []{13.0, Geono, Hz, Ty, Bt, Tt, Bb, Tb, Sfy, Sfz, Nlobyt, Nlobyb, Nlobz};
        }

        public override double[] GetSifDataArray()
        {
            // Same values as the LF record without the leading field count.
            return new []{Geono, Hz, Ty, Bt, Tt, Bb, Tb, Sfy, Sfz, Nlobyt, Nlobyb, Nlobz};
        }
    }
}
