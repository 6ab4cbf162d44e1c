using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{

    /// <summary>
    /// MORSSEL card defining orthotropic layered material properties.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Id = {Matno}   Rho = {Rho}   Nlay = {Nlay}")]
    public class Morssel : SifMaterial
    {
        /// <summary>Constructor.</summary>
        public Morssel()
            : base("MORSSEL ")
        {
        }

        #region PROPERTIES

        /// <summary>
        /// Gets the density.
        /// </summary>
        public double Rho { get; private set; }

        /// <summary>
        /// Gets the nlay.
        /// </summary>
        public int Nlay { get; private set; }

        /// <summary>
        /// Gets the Q-array. array of lenth 3 containing [E1,E2,G12].
        /// </summary>
        public double[] Q { get; private set; }

        /// <summary>
        /// Gets the angle(s) between the layers' normal direction and the direction of the local 3 (Z) axis of the element (Unit [Deg.].
        /// </summary>
        public List<double[]> ThlOang { get; private set; }

        /// <summary>
        /// Gets the D-array which are the coefficients of the linear elastic constitutive equation for the layers.</summary>
        public List<double[]> D { get; private set; }

        /// <summary>
        /// The Damp array.
        /// </summary>
        public List<double[]> Damp { get; private set; }
        /// <summary>
        /// The Alpha array.
        /// </summary>
        public List<double[]> Alpha { get; private set; }

        #endregion

        #region ABSTRACT

        /// <summary>
        /// Initializes the specified data array from a NASTRAN .f06 file
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public override void Initialize(double[] dataArray)
        {
            // Nfield is set inside InitializeData once Nlay is known, so Nlay must be read before
            // that call.
            Matno = (int)dataArray[1];
            Q = new[] { dataArray[2], dataArray[3], dataArray[4] };
            Rho = dataArray[5];
            Nlay = (int)dataArray[6];
            // The layer blocks begin right after Nlay, at index 7 here and at index 6 in SIF
            // order.
            InitializeData(7, dataArray);
        }

        /// <summary>
        /// Initializes the specified SIF data array.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public override void InitializeSif(double[] dataArray)
        {
            Matno = (int)dataArray[0];
            Q = new[] { dataArray[1], dataArray[2], dataArray[3] };
            Rho = dataArray[4];
            Nlay = (int)dataArray[5];
            InitializeData(6, dataArray);
        }

        /// <summary>Gets the data from the object which represents the card. (Parameter-order is from NASTRANs data-blocks)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetLfData()
        {
            // Nfield is only set by InitializeData. A Morssel that was never initialized has
            // Nfield 0 and null lists.
            double[] data = new double[Nfield];
            data[0] = Nfield;
            data[1] = Matno;
            data[2] = Q[0];
            data[3] = Q[1];
            data[4] = Q[2];
            data[5] = Rho;
            data[6] = Nlay;

            // GetData writes 21 values per layer, starting after the Nlay slot.
            GetData(7, data);
            return data;
        }


        /// <summary>Gets the data from the object which represents the card. (SIF-order)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetSifDataArray()
        {
            double[] data = new double[Nfield - 1];
            data[0] = Matno;
            data[1] = Q[0];
            data[2] = Q[1];
            data[3] = Q[2];
            data[4] = Rho;
            data[5] = Nlay;
            GetData(6, data);
            return data;
        }

        /// <summary>
        /// Gets the expanded, rearranged 5x5 D-material matrix of a layer, row by row.
        /// </summary>
        /// <param name="i"> index into list of layers</param>
        /// <returns>The 25 matrix entries, row by row.</returns>
        public double[] GetTheExpandedDMatrixRearranged(int i)
        {
            // Layer D has 15 coefficients. This maps them into a symmetric 5x5 matrix whose fourth
            // row and column come from D[10] to D[14]; the mirrored entries share the same index.
            return new[] { D[i][ 0], D[i][ 1],  D[i][ 3],  D[i][10],  D[i][ 6],
                           D[i][ 1], D[i][ 2],  D[i][ 4],  D[i][11],  D[i][ 7],
                           D[i][ 3], D[i][ 4],  D[i][ 5],  D[i][12],  D[i][ 8],
                           D[i][10], D[i][11],  D[i][12],  D[i][14],  D[i][13],
                           D[i][ 6], D[i][ 7],  D[i][ 8],  D[i][13],  D[i][ 9]};
        }


        /// <summary>
        /// Gets the upper triangle of the rearranged symmetric 5x5 D-material matrix of a layer.
        /// </summary>
        /// <param name="i"> index into list of layers</param>
        /// <returns>The 15 upper triangle entries, row by row.</returns>
        public double[] GetTheExpandedDMatrixRearrangedSym(int i)
        {
            // This holds the same 15 coefficients as the full 5x5 form, reading only the upper
            // triangle row by row (5 + 4 + 3 + 2 + 1).
            return new[] { D[i][ 0], D[i][ 1],  D[i][ 3],  D[i][10],  D[i][ 6],
                           D[i][ 2], D[i][ 4],  D[i][11],  D[i][ 7],  D[i][ 5],
                           D[i][12], D[i][ 8],  D[i][14],  D[i][13],  D[i][ 9]};
        }

        private void InitializeData(int iStart, double[] dataArray)
        {
            // This expression is not derived from the 21 values per layer that GetData writes. For
            // Nlay 1 it gives 28, while GetLfData fills 7 + 21 = 28 slots.
            Nfield = 7 * (1 + (Nlay * 3));
            ThlOang = new List<double[]>(Nlay);
            D = new List<double[]>(Nlay);
            Damp = new List<double[]>(Nlay);
            Alpha = new List<double[]>(Nlay);
            // Each layer reads 21 consecutive values in this order: 2 angles, 15 D coefficients, 2
            // damping values and 2 expansion values.
            int k = iStart;
            for (int i = 0; i < Nlay; i++)
            {
                // The two reads run left to right, so k advances in array order.
                ThlOang.Add(new [] { dataArray[k++], 
                                      dataArray[k++] });

                D.Add(new[] { dataArray[k++], dataArray[k++], dataArray[k++], dataArray[k++], dataArray[k++], 
                              dataArray[k++], dataArray[k++], dataArray[k++], dataArray[k++], dataArray[k++], 
                              dataArray[k++], dataArray[k++], dataArray[k++], dataArray[k++], dataArray[k++] });

                Damp.Add(new [] { dataArray[k++], 
                                      dataArray[k++] });

                Alpha.Add(new [] { dataArray[k++], 
                                      dataArray[k++] });
            }
        }

        private void GetData(int iStart, double[] dataArray)
        {
            // This must write the fields in exactly the order InitializeData reads them, or the
            // data will not round-trip.
            int k = iStart;
            for (int i = 0; i < Nlay; i++)
            {
                dataArray[k++] = ThlOang[i][0];
                dataArray[k++] = ThlOang[i][1];
                dataArray[k++] = D[i][ 0];
                dataArray[k++] = D[i][ 1];
                dataArray[k++] = D[i][ 2];
                dataArray[k++] = D[i][ 3];
                dataArray[k++] = D[i][ 4];
                dataArray[k++] = D[i][ 5];
                dataArray[k++] = D[i][ 6];
                dataArray[k++] = D[i][ 7];
                dataArray[k++] = D[i][ 8];
                dataArray[k++] = D[i][ 9];
                dataArray[k++] = D[i][10];
                dataArray[k++] = D[i][11];
                dataArray[k++] = D[i][12];
                dataArray[k++] = D[i][13];
                dataArray[k++] = D[i][14];
                dataArray[k++] = Damp[i][0];
                dataArray[k++] = Damp[i][1];
                dataArray[k++] = Alpha[i][0];
                dataArray[k++] = Alpha[i][1];
            }
        }

        #endregion
    }
}
