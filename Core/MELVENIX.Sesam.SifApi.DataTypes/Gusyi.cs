/*
 * Stores a section-geometry record of eleven values and three optional trailing integers. It
 * converts the record between an LF double array with a leading count and a SIF array without one.
 * Readers and writers of the same layout share positions, and SIF positions are one lower than LF
 * ones. The writers always emit all fourteen values, so optional values that were missing come
 * back as zeros.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   Bt = {Bt}   B1 = {B1}   Tt = {Tt}   Bb = {Bb}   B2 = {B2}   Tb = {Tb}   Sfy = {Sfy}   Sfz = {Sfz}   Nlobyt = {Nlobyt}   Nlobyb = {Nlobyb}   Nlobz = {Nlobz}")]
    public class Gusyi : SectionGeometry
    {
        public Gusyi()
            : base("GUSYI   ")
        {
        }
        public override Gbeamg SectionParameters
        {
            get { throw new NotImplementedException("Gusyi.SectionParameters -- not implemented."); }
        }

        public double Hz { get; private set; }
        public double Ty { get; private set; }
        public double Bt { get; private set; }
        public double B1 { get; private set; }
        public double Tt { get; private set; }
        public double Bb { get; private set; }
        public double B2 { get; private set; }
        public double Tb { get; private set; }
        public double Sfy { get; private set; }
        public double Sfz { get; private set; }
        public int Nlobyt { get; private set; }
        public int Nlobyb { get; private set; }
        public int Nlobz { get; private set; }
        public override void Initialize(double[] dataArray)
        {
            Geono = (int)dataArray[1];
            Hz = dataArray[2];
            Ty = dataArray[3];
            Bt = dataArray[4];
            B1 = dataArray[5];
            Tt = dataArray[6];
            Bb = dataArray[7];
            B2 = dataArray[8];
            Tb = dataArray[9];
            Sfy = dataArray[10];
            Sfz = dataArray[11];
            // For optional values, a 12-element LF array (count through Sfz) sets none of them and
            // all three stay 0, and each further element fills the next one, starting with Nlobyt.
            Nlobyt = dataArray.Length > 12 ? (int)dataArray[12] : 0;
            Nlobyb = dataArray.Length > 13 ? (int)dataArray[13] : 0;
            Nlobz = dataArray.Length > 14 ? (int)dataArray[14] : 0;
        }
        /// <summary>
        /// Indices 0 to 10 are required here, and the optional values start at index 11.
        /// </summary>
        public override void InitializeSif(double[] dataArray)
        {
            Geono = (int)dataArray[0];
            Hz = dataArray[1];
            Ty = dataArray[2];
            Bt = dataArray[3];
            B1 = dataArray[4];
            Tt = dataArray[5];
            Bb = dataArray[6];
            B2 = dataArray[7];
            Tb = dataArray[8];
            Sfy = dataArray[9];
            Sfz = dataArray[10];
            Nlobyt = dataArray.Length > 11 ? (int)dataArray[11] : 0;
            Nlobyb = dataArray.Length > 12 ? (int)dataArray[12] : 0;
            Nlobz = dataArray.Length > 13 ? (int)dataArray[13] : 0;
        }
        public override double[] GetLfData()
        {
            // 15 is the length of the returned array, so a record read without the optional values
            // is written back with zeros in their slots.
            return new double[] {15, Geono, Hz, Ty, Bt, B1, Tt, Bb, B2, Tb, Sfy, Sfz, Nlobyt, Nlobyb, Nlobz};
        }
        public override double[] GetSifDataArray()
        {
            // Returns the fourteen values without the count, in the order InitializeSif reads
            // them.
            return new double[] { Geono, Hz, Ty, Bt, B1, Tt, Bb, B2, Tb, Sfy, Sfz, Nlobyt, Nlobyb, Nlobz};
        }
    }
}
