using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Contains beam element force data for given load case.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   Ires = {Ires}   Iielno = {Iielno}   Irpalt = {Irpalt}   Irforc = {Irforc}   Icompl = {Icompl}   Nsp = {Nsp}   Lenrec = {Lenrec}")]
    public sealed class Rvforces : RvElementResults
    {
        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public Rvforces()
            : base("RVFORCES")
        { }

        /// <summary>
        /// Creates an instance of this class using the specified values.
        /// </summary>
        /// <param name="nsp"></param>
        /// <param name="lenrec"></param>
        public Rvforces(int nsp, int lenrec)
            : base(nsp, lenrec, "RVFORCES")
        { }

        /// <summary>
        /// Creates an instance of this class using the specified values.
        /// </summary>
        /// <param name="rdpoints"></param>
        /// <param name="rdforces"></param>
        /// <param name="complx"></param>
        public Rvforces(Rdpoints rdpoints, Rdforces rdforces, bool complx = false)
            : base(rdpoints, rdforces, "RVFORCES", complx)
        { }

        /// <summary>
        /// Creates an instance of this class using the specified values.
        /// </summary>
        /// <param name="dataArray"></param>
        public Rvforces(double[] dataArray)
            : base(dataArray, "RVFORCES")
        { }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="complex"></param>
        /// <param name="dataArray"></param>
        /// <param name="rdpoints"></param>
        /// <param name="rdielcor"></param>
        /// <param name="rdforces"></param>
        public Rvforces(bool complex, double[] dataArray, Rdpoints rdpoints, Rdielcor rdielcor, Rdforces rdforces)
            : base(complex, dataArray, rdpoints, rdielcor, rdforces, "RVFORCES")
        { }

        /// <summary>
        /// Creates an instance of this class using the specified values.
        /// </summary>
        /// <param name="icompl"></param>
        /// <param name="nsp"></param>
        /// <param name="lenrec"></param>
        public Rvforces(int icompl, int nsp, int lenrec)
            : base(icompl, nsp, lenrec, "RVFORCES")
        { }

        /// <summary>
        /// Reference to the RDFORCES force record.
        /// </summary>
        [OutputRef(typeof(Rdforces))]
        public int Irforc
        {
            get
            {
                // The RDFORCES reference is the base class's Idresult, so Irforc and Idresult
                // always hold the same number.
                return Idresult;
            }
        }

        /// <summary>
        /// Returns a data array. The fields that correspond to record identifications are already filled in.
        /// </summary>
        /// <returns></returns>
        public double[] GetDataArrayWithKeysFilledIn()
        {
            // Slots 0 to 4 hold the field count and the four record keys. Every later slot is left
            // at zero here for FillDataArray or FillDataArrayTransformed to fill, so Nfield must
            // be at least 5.
            double[] dataArray = new double[Nfield];
            dataArray[0] = Nfield;
            dataArray[1] = Ires;
            dataArray[2] = Iielno;
            dataArray[3] = Irpalt;
            dataArray[4] = Irforc;
            return dataArray;
        }

        /// <summary>
        /// Converts this instance to the LF data array representation.
        /// </summary>
        /// <returns></returns>
        public override double[] GetLfData()
        {
            // GetLfData and GetTransformedData build the same key-filled array. They differ only
            // in which base fill method runs over it.
            var dataArray = GetDataArrayWithKeysFilledIn();
            FillDataArray(dataArray);
            return dataArray;
        }

        /// <summary>
        /// Converts this instance to the LF data array representation.
        /// </summary>
        /// <returns></returns>
        public double[] GetTransformedData()
        {
            var dataArray = GetDataArrayWithKeysFilledIn();
            FillDataArrayTransformed(dataArray);
            return dataArray;
        }
    }
}
