/*
 * Stores a section-geometry record of nine values and three optional trailing integers. It
 * converts the record between an LF double array with a leading count and a SIF array without one.
 * Initialize and GetLfData use the LF positions, and InitializeSif and GetSifDataArray use the SIF
 * positions, which are one index lower. The writers always emit all twelve values, so a short
 * input that is read and written back comes out full-length with zeros filled in.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   Bt = {Bt}   Tt = {Tt}   Bp = {Bp}   Tp = {Tp}   Sfy = {Sfy}   Sfz = {Sfz}   Nlobyt = {Nlobyt}   Nlobyb = {Nlobyb}   Nlobz = {Nlobz}")]
    public class Gtonp : SectionGeometry
    {
        /// <summary>
        /// The record name written here is "GTONP   ", matching the class name.
        /// </summary>
        public Gtonp()
            : base("GTONP   ")
        {
        }
        public override Gbeamg SectionParameters
        {
            get { throw new NotImplementedException("Gtonp.SectionParameters -- not implemented."); }
        }

        public double Hz { get; private set; }
        public double Ty { get; private set; }
        public double Bt { get; private set; }
        public double Tt { get; private set; }
        public double Bp { get; private set; }
        public double Tp { get; private set; }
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
            Tt = dataArray[5];
            Bp = dataArray[6];
            Tp = dataArray[7];
            Sfy = dataArray[8];
            Sfz = dataArray[9];
            // Each optional value is read only if its slot exists: a 10-element array leaves all
            // three at 0, and a 12-element array sets Nlobyt and Nlobyb but leaves Nlobz at 0.
            Nlobyt = dataArray.Length > 10 ? (int)dataArray[10] : 0;
            Nlobyb = dataArray.Length > 11 ? (int)dataArray[11] : 0;
            Nlobz = dataArray.Length > 12 ? (int)dataArray[12] : 0;
        }
        /// <summary>
        /// Indices 0 to 8 are required, and the three optional values start at index 9 here instead
        /// of 10.
        /// </summary>
        public override void InitializeSif(double[] dataArray)
        {
            Geono = (int)dataArray[0];
            Hz = dataArray[1];
            Ty = dataArray[2];
            Bt = dataArray[3];
            Tt = dataArray[4];
            Bp = dataArray[5];
            Tp = dataArray[6];
            Sfy = dataArray[7];
            Sfz = dataArray[8];
            Nlobyt = dataArray.Length > 9 ? (int)dataArray[9] : 0;
            Nlobyb = dataArray.Length > 10 ? (int)dataArray[10] : 0;
            Nlobz = dataArray.Length > 11 ? (int)dataArray[11] : 0;
        }
        public override double[] GetLfData()
        {
            // 13 is the length of the returned array, made of the count slot plus twelve values.
            return new double[] {13, Geono, Hz, Ty, Bt, Tt, Bp, Tp, Sfy, Sfz, Nlobyt, Nlobyb, Nlobz};
        }
        public override double[] GetSifDataArray()
        {
            // Returns the same twelve values without the leading count, in the order InitializeSif
            // reads them.
            return new double[] { Geono, Hz, Ty, Bt, Tt, Bp, Tp, Sfy, Sfz, Nlobyt, Nlobyb, Nlobz};
        }
    }
}
