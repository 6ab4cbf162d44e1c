/*
 * A node transformation card holding Transno and nine coefficients C11..C33. It reads and writes
 * them as two flat double layouts. The LF layout begins with a field count at index 0, so
 * Initialize reads from index 1. The SIF layout omits the count, so InitializeSif reads the same
 * fields one index lower. GetLfData and GetSifDataArray write the fields back in exactly the order
 * each reader expects. GetTransformation and GetTransposedTransformation return the nine
 * coefficients in two groupings.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Transno = {Transno}   C11 = {C11}   C21 = {C21}   C31 = {C31}   C12 = {C12}   C22 = {C22}   C32 = {C32}   C13 = {C13}   C23 = {C23}   C33 = {C33}")]
    public class Bntrcos : Card
    {
        #region Constructors

        /// <summary>
        /// With no data every coefficient and Transno stay zero, so HasNonTrivialTransformation is
        /// false.
        /// </summary>
        public Bntrcos() : base("BNTRCOS ") { }

        /// <summary>
        /// True (the default) expects the SIF layout without a count; false expects the leading
        /// count word.
        /// </summary>
        public Bntrcos(double[] data, bool isSifData = true) : base("BNTRCOS ")
        {
            if (isSifData)
                InitializeSif(data);
            else
                Initialize(data);
        }

        #endregion Constructors

        #region Data Types

        /// <summary>
        /// Both readers set this to Transno &gt; 0, so zero or a negative Transno gives false.
        /// </summary>
        public bool HasNonTrivialTransformation { get; private set; }

        public int Transno { get; private set; }

        public double C11 { get; private set; }

        public double C21 { get; private set; }

        public double C31 { get; private set; }

        public double C12 { get; private set; }

        public double C22 { get; private set; }

        public double C32 { get; private set; }

        public double C13 { get; private set; }

        public double C23 { get; private set; }

        public double C33 { get; private set; }
        #endregion Data Types

        #region Read and Writer Methods

        public sealed override void Initialize(double[] dataArray)
        {
            // Index 0 holds the count and is skipped; the cast truncates, so 3.0 gives Transno 3.
            Transno = (int)dataArray[1];
            C11 = dataArray[2];
            C21 = dataArray[3];
            C31 = dataArray[4];
            C12 = dataArray[5];
            C22 = dataArray[6];
            C32 = dataArray[7];
            C13 = dataArray[8];
            C23 = dataArray[9];
            C33 = dataArray[10];
            HasNonTrivialTransformation = (Transno > 0);
        }

        public sealed override void InitializeSif(double[] dataArray)
        {
            Transno = (int)dataArray[0];
            C11 = dataArray[1];
            C21 = dataArray[2];
            C31 = dataArray[3];
            C12 = dataArray[4];
            C22 = dataArray[5];
            C32 = dataArray[6];
            C13 = dataArray[7];
            C23 = dataArray[8];
            C33 = dataArray[9];
            HasNonTrivialTransformation = (Transno > 0);
        }

        public override double[] GetLfData()
        {
            // The leading 11 is the total length: one count word, Transno and the nine
            // coefficients.
            return new double[] { 11, Transno,
                                  C11, C21, C31,
                                  C12, C22, C32,
                                  C13, C23, C33 };
        }

        public override double[] GetSifDataArray()
        {
            return new double[] {Transno,
                                 C11, C21, C31,
                                 C12, C22, C32,
                                 C13, C23, C33 };
        }

        public double[] GetTransformation()
        {
            // The first index varies fastest: C11, C21, C31, then C12, C22, C32, then C13, C23,
            // C33.
            return new double[] { C11, C21, C31, C12, C22, C32, C13, C23, C33 };
        }

        public double[] GetTransposedTransformation()
        {
            // The same nine values with the second index varying fastest: C11, C12, C13 come
            // first.
            return new double[] { C11, C12, C13, C21, C22, C23, C31, C32, C33 };
        }
        #endregion Read and Writer Methods

    }
}
