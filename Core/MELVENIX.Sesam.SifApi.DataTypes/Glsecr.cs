/*
 * Holds a section-geometry record of nine values plus two optional trailing integers and converts
 * it to and from two flat double arrays. The LF array carries a leading count, so each value sits
 * one index later than in the SIF array. Initialize and GetLfData use the LF layout; InitializeSif
 * and GetSifDataArray use the SIF layout. Reading a record and writing it back gives a full-length
 * array even when the optional values were missing.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   By = {By}   Tz = {Tz}   Sfy = {Sfy}   Sfz = {Sfz}   K = {K}   R = {R}   Nloby = {Nloby}   Nlobz = {Nlobz}")]
    public class Glsecr : SectionGeometry
    {
        public Glsecr()
            : base("GLSECR  ")
        {
        }
        public override Gbeamg SectionParameters
        {
            get { throw new NotImplementedException("Glsecr.SectionParameters -- not implemented."); }
        }
        public double Hz { get; private set; }
        public double Ty { get; private set; }
        public double By { get; private set; }
        public double Tz { get; private set; }
        public double Sfy { get; private set; }
        public double Sfz { get; private set; }
        public int K { get; private set; }
        public double R { get; private set; }
        public int Nloby { get; private set; }
        public int Nlobz { get; private set; }
        public override void Initialize(double[] dataArray)
        {
            Geono = (int)dataArray[1];
            Hz = dataArray[2];
            Ty = dataArray[3];
            By = dataArray[4];
            Tz = dataArray[5];
            Sfy = dataArray[6];
            Sfz = dataArray[7];
            K = (int)dataArray[8];
            R = dataArray[9];
            // Nloby and Nlobz are optional: a 10-element LF array (count plus Geono through R)
            // leaves both at 0, and an 11-element array sets only Nloby.
            Nloby = dataArray.Length > 10 ? (int)dataArray[10] : 0;
            Nlobz = dataArray.Length > 11 ? (int)dataArray[11] : 0;
        }
        /// <summary>
        /// Reads the same fields as Initialize, one index lower because the SIF array has no
        /// leading count, so indices 0 to 8 must exist.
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
            R = dataArray[8];
            Nloby = dataArray.Length > 9 ? (int)dataArray[9] : 0;
            Nlobz = dataArray.Length > 10 ? (int)dataArray[10] : 0;
        }
        public override double[] GetLfData()
        {
            // The leading 12 is the length of the returned array itself, so the optional values
            // are always written, as 0 when they were missing.
            return new double[] {12, Geono, Hz, Ty, By, Tz, Sfy, Sfz, K, R, Nloby, Nlobz};
        }
        public override double[] GetSifDataArray()
        {
            return new double[] { Geono, Hz, Ty, By, Tz, Sfy, Sfz, K, R, Nloby, Nlobz};
        }
    }
}
