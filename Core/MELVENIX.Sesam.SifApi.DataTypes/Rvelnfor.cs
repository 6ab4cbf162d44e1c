using System;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// This card contains element force results for a specified list of load cases.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   Ires = {Ires}   Iielno = {Iielno}   Irtrans = {Irtrans}   Irelnf = {Irelnf}")]
    public class Rvelnfor : RvValuesBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Rvelnfor():base(DataDeckTypes.RVELNFOR)
        {

        }
        /// <summary>
        /// Referred-to element number
        /// </summary>
        public int Iielno { get; set; }

        /// <summary>
        /// Result element definition for global sectional forces in a node
        /// </summary>
        [OutputRef(typeof(Rdelnfor))]
        public int Irelnf { get; set; }

        /// <summary>
        /// Reference to RDTRANS- definition of local coordinate system used in the output.
        /// Refers to RDTRANS identification (0 for global result).
        /// (Not in modelfile, but in the result file.)
        /// </summary>
        [OutputRef(typeof(Rdtrans))]
        public int Irtrans { get; set; }

        /// <summary>
        /// Array with element forces in the 6 DOFs.
        /// </summary>
        protected double[] Forces { get; set; }

        /// <summary>
        /// Returns the data of the card as LF data array, which is also the default representation of cards.
        /// </summary>
        /// <returns>The double array with the data.</returns>
        public override double[] GetLfData()
        {
            double[] rvelnf = new double[Nfield];

            rvelnf[0] = Nfield;
            rvelnf[1] = Ires;
            rvelnf[2] = Iielno;
            rvelnf[3] = Irtrans;
            rvelnf[4] = Irelnf;

            // Forces must hold at least Nfield - 5 values, which Initialize guarantees by sizing
            // it from the same Nfield.
            Array.Copy(Forces, 0, rvelnf, 5, Nfield - 5);

            return rvelnf;
        }

        /// <summary>
        /// Returns the data of the card as SIF text array. Not supported for this card.
        /// </summary>
        /// <returns>The double array with the data.</returns>
        public override double[] GetSifDataArray()
        {
            throw new NotImplementedException("Rvelnfor.GetSifDataArray()");
        }

        /// <summary>
        /// Initialize all properties from a double array.
        /// </summary>
        /// <param name="dataArray">A double array containing the data of this instance.</param>
        public override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Ires = (int)dataArray[1];
            Iielno = (int)dataArray[2];
            Irtrans = (int)dataArray[3];
            Irelnf = (int)dataArray[4];

            // The force count is implied by Nfield, with everything after the 5 header fields
            // taken as forces. Nfield below 5 throws.
            Forces = new double[Nfield - 5];
            Array.Copy(dataArray, 5, Forces, 0, Nfield - 5);
        }

        public override void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException("Rvelnfor.InitializeSif()");
        }
    }

}
