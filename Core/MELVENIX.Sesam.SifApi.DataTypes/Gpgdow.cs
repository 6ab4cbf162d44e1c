/*
 * Stores a section-geometry record of ten values and converts it to and from a flat double array
 * that starts with a field count. Initialize sets Nfield to 11 and reads indices 1 to 10, and
 * GetLfData sizes its output from that Nfield. The SIF methods call the LF ones, so a SIF array
 * must use the same layout, count slot included.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Geono = {Geono}   Hz = {Hz}   Ty = {Ty}   Bf = {Bf}   Tf = {Tf}   Dy = {Dy}   Rf = {Rf}   Rfi = {Rfi}   Sfy = {Sfy}   Sfz = {Sfz}")]
    public class Gpgdow : SectionGeometry
    {
        public Gpgdow()
            : base("GPGDOW  ")
        {
        }
        public override Gbeamg SectionParameters
        {
            get { throw new NotImplementedException("Gpgdow.SectionParameters -- not implemented."); }
        }

        public double Hz { get; private set; }
        public double Ty { get; private set; }
        public double Bf { get; private set; }
        public double Tf { get; private set; }
        public double Dy { get; private set; }
        public double Rf { get; private set; }
        public double Rfi { get; private set; }
        public double Sfy { get; private set; }
        public double Sfz { get; private set; }
        public override void Initialize(double[] dataArray)
        {
            // Nfield is fixed at 11 and not taken from index 0, so the input must hold at least
            // eleven entries and its count slot is not checked.
            Nfield = 11;
            Geono = (int)dataArray[1];
            Hz = dataArray[2];
            Ty = dataArray[3];
            Bf = dataArray[4];
            Tf = dataArray[5];
            Dy = dataArray[6];
            Rf = dataArray[7];
            Rfi = dataArray[8];
            Sfy = dataArray[9];
            Sfz = dataArray[10];
        }
        public override void InitializeSif(double[] dataArray)
        {
            // Delegates to Initialize, so the SIF form keeps the count at index 0 and Geono at
            // index 1.
            Initialize(dataArray);
        }
        public override double[] GetLfData()
        {
            // The array is sized from Nfield, so Initialize must have set it to 11 before this
            // runs or the writes past its end fail.
            var data = new double[Nfield];
            data[0] = Nfield;
            data[1] = Geono;
            data[2] = Hz;
            data[3] = Ty;
            data[4] = Bf;
            data[5] = Tf;
            data[6] = Dy;
            data[7] = Rf;
            data[8] = Rfi;
            data[9] = Sfy;
            data[10] = Sfz;
            return data;
        }
        public override double[] GetSifDataArray()
        {
            // Returns the LF array unchanged, which is the layout InitializeSif expects back.
            return GetLfData();
        }
    }
}
