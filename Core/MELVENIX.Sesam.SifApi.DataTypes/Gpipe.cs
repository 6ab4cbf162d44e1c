/*
 * Stores a pipe section record and converts it to and from LF and SIF double arrays. The LF form
 * starts with a count of 9, and the SIF form leaves that count out. SectionParameters builds a
 * Gbeamg by passing this record's LF array through convertPipeSection. That method derives
 * cross-section quantities and packs them into a 17-entry array, which Gbeamg.Initialize reads.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Geono = {Geono}   Di = {Di}   Dy = {Dy}   T = {T}   Sfy = {Sfy}   Sfz = {Sfz}   Ncir = {Ncir}   Nrad = {Nrad}")]
    public class Gpipe : SectionGeometry
    {
        public Gpipe()
            : base("GPIPE   ")
        {
        }
        public override Gbeamg SectionParameters
        {
            get
            {
                var gbeam = new Gbeamg();
                // Each read builds a new Gbeamg from the current properties, so later changes to
                // Dy or T show up on the next access.
                gbeam.Initialize(convertPipeSection(GetLfData()));
                return gbeam;
            }
        }

        public double Di { get; private set; }
        public double Dy { get; private set; }
        public double T { get; private set; }
        public double Sfy { get; private set; }
        public double Sfz { get; private set; }
        public int Ncir { get; private set; }
        public int Nrad { get; private set; }
        public override void Initialize(double[] dataArray)
        {
            Geono = (int)dataArray[1];
            Di = dataArray[2];
            Dy = dataArray[3];
            T = dataArray[4];
            Sfy = dataArray[5];
            Sfz = dataArray[6];
            // Ncir and Nrad are optional trailing values and are set to 0 when the array ends
            // after Sfz.
            Ncir = dataArray.Length > 7 ? (int)dataArray[7] : 0;
            Nrad = dataArray.Length > 8 ? (int)dataArray[8] : 0;
        }
        public override void InitializeSif(double[] dataArray)
        {
            Geono = (int)dataArray[0];
            Di = dataArray[1];
            Dy = dataArray[2];
            T = dataArray[3];
            Sfy = dataArray[4];
            Sfz = dataArray[5];
            Ncir = dataArray.Length > 6 ? (int)dataArray[6] : 0;
            Nrad = dataArray.Length > 7 ? (int)dataArray[7] : 0;
        }
        public override double[] GetLfData()
        {
            // The fixed 9 is the length of the returned array, so Ncir and Nrad are always
            // written, as 0 if they were never read.
            return new double[] { 9, Geono, Di, Dy, T, Sfy, Sfz, Ncir, Nrad };
        }
        public override double[] GetSifDataArray()
        {
            return new double[] { Geono, Di, Dy, T, Sfy, Sfz, Ncir, Nrad };
        }

        /// <summary>
        /// Maps the LF array by position: index 1 (Geono) becomes BD, index 3 (Dy) OD, index 4 (T)
        /// ID, and indices 5 and 6 (Sfy, Sfz) the two shear factors, while index 2 (Di) is not
        /// read. For example, OD = 10 and ID = 1 give cArea = PI*1*9 ≈ 28.27 and cIt = PI*(10000 -
        /// 4096)/32 ≈ 579.6, so cIp = cISheerY ≈ 289.8 and cSt = 579.6/5 ≈ 115.9.
        /// </summary>
        private double[] convertPipeSection(double[] beamInputData)
        {
            var BD = beamInputData[1];
            var OD = beamInputData[3];
            var ID = beamInputData[4];
            var SheerYTW = beamInputData[5];
            var SheerZTW = beamInputData[6];
            // 4·atan(1) equals π.
            var PI = 4.0 * Math.Atan(1.0);
            var cArea = PI * ID * (OD - ID);
            var cIt = PI * (Math.Pow(OD, 4) - Math.Pow((OD - (2 * ID)), 4)) / 32.0;
            var cIp = cIt / 2;
            var cISheerY = cIp;
            var cSy = 0.0;
            var cSt = cIt / (OD / 2);
            var cSp = cIp / (OD / 2);
            var cSSheerY = cISheerY / (OD / 2);
            // With OD = 10 and ID = 1 this is (1000 - 512)/12 ≈ 40.67, and cAShY takes the same
            // value, so both shear terms divide by it.
            var cAStX = (Math.Pow(OD, 3) - Math.Pow((OD - 2 * ID), 3)) / 12.0;
            var cAShY = cAStX;
            var cTauFa = cISheerY * 2 * ID / cAStX * SheerYTW;
            var cTauTa = cIp * 2 * ID / cAShY * SheerZTW;
            var cShsi = 0.0;
            var cRe = 0.0;

            // The leading 17 is the array length, slots 2, 7, 13 and 14 are fixed at 0, and BD
            // passes through unchanged at index 1.
            double[] parameterArray = new double[] { 17, BD, 0, cArea, cIt, cIp, cISheerY, cSy, cSt, cSp, cSSheerY, cTauFa, cTauTa, cShsi, cRe, cAStX, cAShY };
            return parameterArray;
        }
    }
}
