using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{

    /// <summary>
    /// MISOSEL card which defines isotropic elastic material properties
    /// and (optionally) yield properties.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Id = {Matno}   Young = {Young}   Poiss = {Poiss}   Rho = {Rho}   Damp = {Damp}   Alpha = {Alpha}")]
    public class Misosel : SifMaterial, ISifMaterial, ISifElasticMaterial, ISifYieldMaterial
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Misosel"/> class.
        /// </summary>
        public Misosel()
            : base("MISOSEL ")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Misosel"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="isSifData">if set to <c>true</c> [is sif data].</param>
        public Misosel(double[] data, bool isSifData = true)
            : base("MISOSEL ")
        {
            // SIF-order data starts with the material number at index 0; the other layout has a
            // leading field count, so every field sits one index later.
            if (isSifData)
            {
                InitializeSif(data);
            }
            else
            {
                Initialize(data);
            }
        }


        #region PROPERTIES

        /// <summary>
        /// Gets the young's modulus.
        /// </summary>
        public double Young { get; private set; }

        /// <summary>
        /// Gets the shear modulus.
        /// </summary>
        public double Shear { get; private set; }

        /// <summary>
        /// Gets he poisson ratio.
        /// </summary>
        public double Poiss { get; private set; }

        /// <summary>
        /// Gets the density.
        /// </summary>
        public double Rho { get; private set; }

        /// <summary>
        /// Gets the damping ratio.
        /// </summary>
        public double Damp { get; private set; }

        /// <summary>
        /// Gets the thermal expasion coefficient.
        /// </summary>
        public double Alpha { get; private set; }

        /// <summary>
        /// Gets the Iyield flag.
        /// </summary>
        /// <value>
        /// The iyield.
        /// </value>
        public int Iyield { get; private set; }

        /// <summary>
        /// Gets the yield stress.
        /// </summary>
        /// <value>
        /// The yield.
        /// </value>
        public double Yield { get; private set; }

        #endregion

        #region ABSTRACT

        /// <summary>
        /// Initializes the specified data array from a NASTRAN .f06 file
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public sealed override void Initialize(double[] dataArray)
        {
            // Nfield counts the leading field-count slot, so the SIF array built from it holds
            // Nfield - 1 values.
            Nfield = 9;
            Matno = (int)dataArray[1];
            Young = dataArray[2];
            Poiss = dataArray[3];
            Rho = dataArray[4];
            Damp = dataArray[5];
            Alpha = dataArray[6];

            // The shear modulus is derived from the isotropic relation G = E / (2(1 + nu)). For
            // example, E = 210000 and nu = 0.3 give 210000 / 2.6, about 80769.
            Shear = Young / (2 * (1 + Poiss));

            // The yield fields are optional, so a short array gives Iyield 0 and Yield 0.0 instead
            // of throwing.
            Iyield = dataArray.Length > 7 ? (int)dataArray[7] : 0;
            Yield = dataArray.Length > 8 ? dataArray[8] : 0.0;
        }

        /// <summary>
        /// Initializes the specified SIF data array.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public sealed override void InitializeSif(double[] dataArray)
        {
            Nfield = 9;
            Matno = (int)dataArray[0];
            Young = dataArray[1];
            Poiss = dataArray[2];
            Rho = dataArray[3];
            Damp = dataArray[4];
            Alpha = dataArray[5];

            // Same isotropic relation as the other layout. Shear is never stored in either array
            // and is always recomputed from Young and Poiss.
            Shear = Young / (2 * (1 + Poiss));

            // An array of only six values leaves both yield fields at zero.
            Iyield = dataArray.Length > 6 ? (int)dataArray[6] : 0;
            Yield = dataArray.Length > 7 ? dataArray[7] : 0.0;
        }

        /// <summary>Gets the data from the object which represents the card. (Parameter-order is from NASTRANs data-blocks)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetLfData()
        {
            double[] data = new double[Nfield];
            // Slot 0 carries the field count. InitializeSif skips it by reading from index 0 of
            // the shorter array.
            data[0] = Nfield;
            data[1] = Matno;
            data[2] = Young;
            data[3] = Poiss;
            data[4] = Rho;
            data[5] = Damp;
            data[6] = Alpha;
            data[7] = Iyield;
            data[8] = Yield;
            return data;
        }

        /// <summary>Gets the data from the object which represents the card. (SIF-order)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetSifDataArray()
        {
            // The SIF array leaves out the count slot, so it has 8 values.
            double[] data = new double[Nfield - 1];
            data[0] = Matno;
            data[1] = Young;
            data[2] = Poiss;
            data[3] = Rho;
            data[4] = Damp;
            data[5] = Alpha;
            data[6] = Iyield;
            data[7] = Yield;
            return data;
        }

        #endregion
    }
}
