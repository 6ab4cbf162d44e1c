/*
 * Stores a section-geometry record of nine values and converts it to and from a flat double array
 * that starts with a field count. Initialize sets Nfield to 10 and fills the properties from
 * indices 1 to 9, and GetLfData sizes its output from Nfield. The SIF methods call the LF methods,
 * so both forms share one layout.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   Bf = {Bf}   Tf = {Tf}   Tya = {Tya}   Rf = {Rf}   Sfy = {Sfy}   Sfz = {Sfz}")]
    public class Gpgbox : SectionGeometry
    {
        public Gpgbox()
            : base("GPGBOX  ")
        {
        }
        public override Gbeamg SectionParameters
        {
            get { throw new NotImplementedException("Gpgbox.SectionParameters -- not implemented."); }
        }

        public double Hz { get; private set; }
        public double Ty { get; private set; }
        public double Bf { get; private set; }
        public double Tf { get; private set; }
        public double Tya { get; private set; }
        public double Rf { get; private set; }
        public double Sfy { get; private set; }
        public double Sfz { get; private set; }
        public override void Initialize(double[] dataArray)
        {
            // Nfield is fixed at 10 and not read from index 0, so the input's count slot is
            // ignored and the array needs at least ten entries.
            Nfield = 10;
            Geono = (int)dataArray[1];
            Hz = dataArray[2];
            Ty = dataArray[3];
            Bf = dataArray[4];
            Tf = dataArray[5];
            Tya = dataArray[6];
            Rf = dataArray[7];
            Sfy = dataArray[8];
            Sfz = dataArray[9];
        }
        public override void InitializeSif(double[] dataArray)
        {
            // Delegates to Initialize, so a SIF array is expected to keep the count at index 0 and
            // Geono at index 1.
            Initialize(dataArray);
        }
        public override double[] GetLfData()
        {
            // The output length comes from Nfield, which Initialize sets to 10 to cover the ten
            // slots written here.
            var data = new double[Nfield];
            data[0] = Nfield;
            data[1] = Geono;
            data[2] = Hz;
            data[3] = Ty;
            data[4] = Bf;
            data[5] = Tf;
            data[6] = Tya;
            data[7] = Rf;
            data[8] = Sfy;
            data[9] = Sfz;
            return data;
        }
        public override double[] GetSifDataArray()
        {
            // Returns the LF array unchanged with its leading count, which matches the layout
            // InitializeSif reads.
            return GetLfData();
        }
    }
}
