using System;
using System.Linq;
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    using System.Diagnostics;
    /// <summary>
    /// Any of the RDTRANS cards, describing a corotational coordinate system for element results.(not in modelfile).
    /// The results file may contain categories of results referring to local coordinate systems, using the Rdtrans cards as references.
    /// This card defines a rotational matrix to various local coordinate systems, which may be referenced for Rv*- results cards.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   Irtrans = {Irtrans}   Ntrans = {Ntrans}")]
    public class Rdtrans : Card, IByValueComparable<Rdtrans>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Rdtrans() : base(DataDeckTypes.RDTRANS)
        {
        }
        /// <summary>
        /// Definition number of local coordinate system for which result are given.
        /// </summary>
        [InputRef(typeof(Rvelnfor))]
        public int Irtrans { get; set; }

        /// <summary>
        /// Number of points describing the element local coordinate systems.
        /// </summary>
        public int Ntrans { get; protected set; }
        /// <summary>
        /// Corotational coordinate of the roational matrix LCS --> Sesam CS.
        /// </summary>
        public double[][,] Rij { get; protected set; }

        /// <summary>
        /// Compares this object with the compareTo object by value.
        /// </summary>
        public bool CompareToByValue(Rdtrans compareTo)
        {
            // The comparison covers Nfield, Ntrans and each 3x3 matrix, but not Irtrans, so two
            // cards with different identifiers can compare equal.
            return (Nfield == compareTo.Nfield) && (Ntrans != compareTo.Ntrans ? false : !(Rij.Length != compareTo.Rij.Length || Rij.Where((t, i) => !t.CompareByValue(compareTo.Rij[i])).Any()));
        }

        /// <summary>
        /// Returns the data of the card as LF data array, which is also the default representation of cards.
        /// </summary>
        /// <returns>The double array with the data.</returns>
        public override double[] GetLfData()
        {
            var data = new double[Nfield];
            data[0] = Nfield;
            data[1] = Irtrans;
            data[2] = Ntrans;
            // Nfield = 12 means 3 header fields plus a single 9-value matrix, which is shared
            // whatever Ntrans says. Otherwise there is one matrix per point, which needs Nfield =
            // 3 + 9 * Ntrans.
            int j = Nfield == 12 ? 1 : Ntrans;
            for (int i = 0; i < j; i++)
            {
                for (int k = 0; k < 3; k++)
                {
                    for (int l = 0; l < 3; l++)
                    {
                        // Matrices are stored row-major. Element (k, l) of matrix i sits at 3 + 9i
                        // + 3k + l, so matrix 1, row 2, column 0 is at index 18.
                        data[3 + i * 9 + k * 3 + l] = Rij[i][k,l];
                    }
                }
            }
            return data;
        }

        /// <summary>
        /// Returns the data of the card as SIF text array. Not supported for this card.
        /// </summary>
        /// <returns>The double array with the data.</returns>
        public override double[] GetSifDataArray()
        {
            throw new NotImplementedException("Rdtrans.GetSifDataArray()");
        }

        /// <summary>
        /// Initialize all properties from a double array.
        /// </summary>
        /// <param name="dataArray">A double array containing the data of this instance.</param>
        public override void Initialize(double[] dataArray)
        {
            Nfield = (int)dataArray[0];
            Irtrans = (int)dataArray[1];
            Ntrans = (int)dataArray[2];

            // This must match the rule in GetLfData, or a round trip changes how many matrices
            // there are.
            int j = Nfield == 12 ? 1 : Ntrans;
            Rij = new double[j][,];
            for (int i = 0; i < j; i++)
            {
                Rij[i] = new double[3, 3];
                for (int k = 0; k < 3; k++)
                {
                    for (int l = 0; l < 3; l++)
                    {
                        Rij[i][k, l] = dataArray[3 + i * 9 + k * 3 + l];
                    }
                }
            }
        }

        public override void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException("Rdtrans.InitializeSif()");
        }
    }
}
