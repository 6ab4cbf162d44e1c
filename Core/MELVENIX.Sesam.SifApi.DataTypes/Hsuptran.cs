using MELVENIX.Sesam.SifApi.Core;
using System;

namespace MELVENIX.Sesam.SifApi.DataTypes 
{
    /// <summary>
    /// HSUPTRAN card
    /// <para>
    /// W HH'BBB. HIERARCHY DEFINITION
    ///Read hierarchical superelement transformation.
    ///The datafields are:
    /// 0 ITREF NODNR(ITREF)
    /// 1 T T
    /// </para>
    /// </summary>
    [Serializable]
    public class Hsuptran : Card
    {
        public Hsuptran() 
            : base("HSUPTRAN")
        {
        }

        public Hsuptran(string name)
            : base(name)
        {
        }

        /// <summary>
        /// HSUPTRAN Transformation reference, index of the transformation.
        /// </summary>
        public Int32 Itref { get; protected set; }

        /// <summary>
        /// HSUPTRAN The transformation matrix.
        /// </summary>
        public double[] T { get; private set; }

        #region Create Lf File Card-String
        public override double[] GetLfData()
        {
            // Index 0 is the field count and index 1 is ITREF, so the 16 matrix values start at
            // index 2. Nfield must be at least 18 for the loop to fit.
            double[] data = new double[Nfield];
            data[0] = Nfield;
            data[1] = Itref;
            for (int i = 0; i < T.Length; i++)
                data[2 + i] = T[i];

            return data;
        }
        #endregion 

        #region Create Sif File Card-Data
        public override double[] GetSifDataArray()
        {
            throw new NotImplementedException("Hsuptran.GetSifDataArray()");
        }
        #endregion 

        public override void Initialize(double[] dataArray)
        {
            // The card always holds a fixed 4x4 matrix, so the input must contain at least 18
            // values (count, ITREF, then 16 entries).
            Nfield = (int)dataArray[0];
            Itref = (int)dataArray[1];
            // T is stored row-major as read. Row r, column c sits at T[4*r + c]; for example, row
            // 1, column 2 is T[6].
            T = new double[16];
            T[0] = dataArray[2];
            T[1] = dataArray[3];
            T[2] = dataArray[4];
            T[3] = dataArray[5];
            T[4] = dataArray[6];
            T[5] = dataArray[7];
            T[6] = dataArray[8];
            T[7] = dataArray[9];
            T[8] = dataArray[10];
            T[9] = dataArray[11];
            T[10] = dataArray[12];
            T[11] = dataArray[13];
            T[12] = dataArray[14];
            T[13] = dataArray[15];
            T[14] = dataArray[16];
            T[15] = dataArray[17];
        }

        #region Initialize Sif File Card
        public override void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException("Hsuptran.InitializeSif()");
        }
        #endregion

        // Return the full 4x4 transformation
        public double[] TransformationAll => new double[] {
                T[0], T[1], T[2], T[3],
                T[4], T[5], T[6], T[7],
                T[8], T[9], T[10], T[11],
                T[12], T[13], T[14], T[15]
        };
        // Return the 3x3 rotation part of the transformation
        public double[] Transformation => new double[] {
                T[0], T[1], T[2],
                T[4], T[5], T[6],
                T[8], T[9], T[10]
        };
        // Return the transposed 3x3 rotation part of the transformation
        public double[] TransformationTransposed => new double[] {
                T[0], T[4], T[8],
                T[1], T[5], T[9],
                T[2], T[6], T[10]
        };
    }
}
