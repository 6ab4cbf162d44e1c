/*
 * Holds one section geometry record like the Giorh layout but with two extra values, Rt and Rb,
 * placed before the three trailing counts. Initialize reads the LF layout, whose index 0 is a
 * field count. InitializeSif reads the count-less SIF layout. GetLfData and GetSifDataArray write
 * the same two layouts back out. Because the counts are cast to int on read, fractional counts do
 * not survive a round trip.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   Bt = {Bt}   Tt = {Tt}   Bb = {Bb}   Tb = {Tb}   Sfy = {Sfy}   Sfz = {Sfz}   Rt = {Rt}   Rb = {Rb}   Nlobyt = {Nlobyt}   Nlobyb = {Nlobyb}   Nlobz = {Nlobz}")]
    public class Giorhr : SectionGeometry
    {
        /// <summary>
        /// The base receives the record name padded with spaces to eight characters.
        /// </summary>
        public Giorhr()
            : base("GIORHR  ")
        {
        }

        public override Gbeamg SectionParameters
        {
            get { throw new NotImplementedException("Giorhr.SectionParameters -- not implemented."); }
        }

        public double Hz { get; private set; }
        public double Ty { get; private set; }
        public double Bt { get; private set; }
        public double Tt { get; private set; }
        public double Bb { get; private set; }
        public double Tb { get; private set; }
        public double Sfy { get; private set; }
        public double Sfz { get; private set; }
        /// <summary>
        /// Rt and Rb are required doubles, unlike the counts that follow them.
        /// </summary>
        public double Rt { get; private set; }
        public double Rb { get; private set; }
        public int Nlobyt { get; private set; }
        public int Nlobyb { get; private set; }
        public int Nlobz { get; private set; }

        /// <summary>
        /// Fields up to index 11 are required and missing ones throw; the three trailing counts
        /// default to 0 when absent.
        /// </summary>
        public override void Initialize(double[] dataArray)
        {
            // Index 0 is the field count and is not stored; GetLfData writes 15.0 in its place.
            Geono = (int)dataArray[1];
            Hz = dataArray[2];
            Ty = dataArray[3];
            Bt = dataArray[4];
            Tt = dataArray[5];
            Bb = dataArray[6];
            Tb = dataArray[7];
            Sfy = dataArray[8];
            Sfz = dataArray[9];
            // Because Rt and Rb sit between Sfz and the counts, every count index is two higher
            // than in the Giorh layout.
            Rt = dataArray[10];
            Rb = dataArray[11];
            // A 14-element LF array reads Nlobyt and Nlobyb and leaves Nlobz at 0, since 14 is not
            // greater than 14.
            Nlobyt = dataArray.Length > 12 ? (int)dataArray[12] : 0;
            Nlobyb = dataArray.Length > 13 ? (int)dataArray[13] : 0;
            Nlobz = dataArray.Length > 14 ? (int)dataArray[14] : 0;
        }

        /// <summary>
        /// SIF indices are one lower than LF; with 12 values only Nlobyt is read and the other two
        /// counts stay 0.
        /// </summary>
        public override void InitializeSif(double[] dataArray)
        {
            // Geono comes first because the SIF array has no leading count.
            Geono = (int)dataArray[0];
            Hz = dataArray[1];
            Ty = dataArray[2];
            Bt = dataArray[3];
            Tt = dataArray[4];
            Bb = dataArray[5];
            Tb = dataArray[6];
            Sfy = dataArray[7];
            Sfz = dataArray[8];
            Rt = dataArray[9];
            Rb = dataArray[10];
            Nlobyt = dataArray.Length > 11 ? (int)dataArray[11] : 0;
            Nlobyb = dataArray.Length > 12 ? (int)dataArray[12] : 0;
            Nlobz = dataArray.Length > 13 ? (int)dataArray[13] : 0;
        }

        /// <summary>
        /// The output is one longer than GetSifDataArray's, differing only by the leading count.
        /// </summary>
        public override double[] GetLfData()
        {
            // Always writes all 15 fields, so defaulted counts are written back as zeros.
            return new []{15.0, Geono, Hz, Ty, Bt, Tt, Bb, Tb, Sfy, Sfz, Rt, Rb, Nlobyt, Nlobyb, Nlobz};
        }

        public override double[] GetSifDataArray()
        {
            // Feeding this array back to InitializeSif restores every property, since all 14
            // values are present.
            return new []{Geono, Hz, Ty, Bt, Tt, Bb, Tb, Sfy, Sfz, Rt, Rb, Nlobyt, Nlobyb, Nlobz};
        }
    }
}
