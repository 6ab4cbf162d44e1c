/*
 * Holds one section geometry record of a different shape from the Giorh records, with an extra
 * integer K and two trailing counts instead of three. Initialize reads the LF layout, whose index
 * 0 is a field count. InitializeSif reads the count-less SIF layout shifted down by one index.
 * GetLfData and GetSifDataArray emit those two layouts so the record can be written back.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   By = {By}   Tz = {Tz}   Sfy = {Sfy}   Sfz = {Sfz}   K = {K}   Nloby = {Nloby}   Nlobz = {Nlobz}")]
    public class Glsec : SectionGeometry
    {
        /// <summary>
        /// The base receives the record name padded with spaces to eight characters.
        /// </summary>
        public Glsec() : base("GLSEC   ")
        {
        }

        public override Gbeamg SectionParameters
        {
            get { throw new NotImplementedException("Glsec.SectionParameters -- not implemented."); }
        }

        public double Hz { get; private set; }
        public double Ty { get; private set; }
        public double By { get; private set; }
        public double Tz { get; private set; }
        public double Sfy { get; private set; }
        public double Sfz { get; private set; }
        /// <summary>
        /// K is an integer taken by truncating cast, and unlike Nloby and Nlobz it has no default,
        /// so a record too short to hold it throws.
        /// </summary>
        public int K { get; private set; }
        public int Nloby { get; private set; }
        public int Nlobz { get; private set; }

        /// <summary>
        /// Fields up to index 8 are required; Nloby and Nlobz default to 0 when the record stops
        /// early.
        /// </summary>
        public override void Initialize(double[] dataArray)
        {
            // Index 0 holds the field count and is not stored; GetLfData writes 11.0 there.
            Geono = (int)dataArray[1];
            Hz = dataArray[2];
            Ty = dataArray[3];
            By = dataArray[4];
            Tz = dataArray[5];
            Sfy = dataArray[6];
            Sfz = dataArray[7];
            K = (int)dataArray[8];
            // A 10-element LF array takes Nloby from index 9 and leaves Nlobz at 0.
            Nloby = dataArray.Length > 9 ? (int)dataArray[9] : 0;
            Nlobz = dataArray.Length > 10 ? (int)dataArray[10] : 0;
        }

        /// <summary>
        /// SIF indices are one lower than LF, so a 9-value array reads Nloby and leaves Nlobz at 0.
        /// </summary>
        public override void InitializeSif(double[] dataArray)
        {
            Geono = (int)dataArray[0];
            Hz = dataArray[1];
            Ty = dataArray[2];
            By = dataArray[3];
            Tz = dataArray[4];
            Sfy = dataArray[5];
            Sfz = dataArray[6];
            K = (int)dataArray[7];
            Nloby = dataArray.Length > 8 ? (int)dataArray[8] : 0;
            Nlobz = dataArray.Length > 9 ? (int)dataArray[9] : 0;
        }

        public override double[] GetLfData()
        {
            // Always writes all 11 fields, with defaulted counts written as zeros.
            return new []{11.0, Geono, Hz, Ty, By, Tz, Sfy, Sfz, K, Nloby, Nlobz};
        }

        public override double[] GetSifDataArray()
        {
            // Ten values in the order InitializeSif reads, so passing this array back to it
            // restores every property.
            return new []{Geono, Hz, Ty, By, Tz, Sfy, Sfz, K, Nloby, Nlobz};
        }
    }
}
