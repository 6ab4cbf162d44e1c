using System;
using System.Diagnostics;


namespace MELVENIX.Sesam.SifApi.DataTypes
{

    /// <summary>
    /// MORSMEL card defining orthotropic material.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Id = {Matno}   Rho = {Rho}   Damp1 = {Damp1}   Damp2 = {Damp2}   Alpha1 = {Alpha1}   Alpha2 = {Alpha2}")]
    public class Morsmel : SifMaterial
    {
        /// <summary>Constructor.</summary>
        public Morsmel()
            : base("MORSMEL ")
        {
        }

        #region PROPERTIES

        /// <summary>
        /// Gets the density.
        /// </summary>
        public double Rho { get; private set; }

        /// <summary>Gets the Permitted tensile principal stress perpendicular to the fibre direction.</summary>
        public double Ps1 { get; private set; }

        /// <summary>
        /// Gets Gets the Permissible tensile principal stress parallel to the fibre direction.
        /// </summary>
        public double Ps2 { get; private set; }

        /// <summary>
        /// Gets the damping first direction.
        /// </summary>
        public double Damp1 { get; private set; }

        /// <summary>
        /// Gets the damping second direction.
        /// </summary>
        public double Damp2 { get; private set; }

        /// <summary>
        /// Gets the thermal expansion coefficient first direction.
        /// </summary>
        public double Alpha1 { get; private set; }

        /// <summary>
        /// Gets the thermal expansion coefficient second direction.
        /// </summary>
        public double Alpha2 { get; private set; }

        /// <summary>
        /// Gets the Q-array. array of lenth 3 containing [E1,E2,G12].
        /// </summary>
        public double[] Q { get; private set; }


        /// <summary>
        /// Gets the D-array which are the coefficients in the linear elastic constitutive equation. Length 6 containing [d11, d12, d22, d44, d55, d66] which can be expanded to a 3x3 matrix
        /// </summary>
        public double[] D { get; private set; }


        #endregion



        #region ABSTRACT

        /// <summary>
        /// Initializes the specified data array from a NASTRAN .f06 file
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public override void Initialize(double[] dataArray)
        {
            // Q and D are allocated again on every call, so a previous initialization never leaks
            // values into this one.
            this.Q = new double[3];
            this.D = new double[6];

            // There are 18 slots: count, Matno, Q (3), Rho, D (6), Ps1, Ps2, Damp1, Damp2, Alpha1
            // and Alpha2. The input must hold at least this many values.
            Nfield = 18;
            Matno = (int)dataArray[1];
            Q[0] = dataArray[2];
            Q[1] = dataArray[3];
            Q[2] = dataArray[4];
            Rho = dataArray[5];
            D[0] = dataArray[6];
            D[1] = dataArray[7];
            D[2] = dataArray[8];
            D[3] = dataArray[9];
            D[4] = dataArray[10];
            D[5] = dataArray[11];
            Ps1 = dataArray[12];
            Ps2 = dataArray[13];
            Damp1 = dataArray[14];
            Damp2 = dataArray[15];
            Alpha1 = dataArray[16];
            Alpha2 = dataArray[17];
        }

        /// <summary>
        /// Initializes the specified SIF data array.
        /// </summary>
        /// <param name="dataArray">The SIF data array.</param>
        public override void InitializeSif(double[] dataArray)
        {
            // SIF order is the same as the other layout shifted down by one, because there is no
            // count slot.
            this.Q = new double[3];
            this.D = new double[6];

            // This input needs at least 17 values. Nfield stays 18 so that GetLfData gets its
            // count slot.
            Nfield = 18;
            Matno = (int)dataArray[0];
            Q[0] = dataArray[1];
            Q[1] = dataArray[2];
            Q[2] = dataArray[3];
            Rho = dataArray[4];
            D[0] = dataArray[5];
            D[1] = dataArray[6];
            D[2] = dataArray[7];
            D[3] = dataArray[8];
            D[4] = dataArray[9];
            D[5] = dataArray[10];
            Ps1 = dataArray[11];
            Ps2 = dataArray[12];
            Damp1 = dataArray[13];
            Damp2 = dataArray[14];
            Alpha1 = dataArray[15];
            Alpha2 = dataArray[16];
        }

        /// <summary>Gets the data from the object which represents the card. (Parameter-order is from NASTRANs data-blocks)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetLfData()
        {
            double[] data = new double[Nfield];
            data[0] = Nfield;
            data[1] = Matno;
            data[2] = Q[0];
            data[3] = Q[1];
            data[4] = Q[2];
            data[5] = Rho;
            data[6] = D[0];
            data[7] = D[1];
            data[8] = D[2];
            data[9] = D[3];
            data[10] = D[4];
            data[11] = D[5];
            data[12] = Ps1;
            data[13] = Ps2;
            data[14] = Damp1;
            data[15] = Damp2;
            data[16] = Alpha1;
            data[17] = Alpha2;

            return data;
        }

        /// <summary>Gets the data from the object which represents the card. (SIF-order)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetSifDataArray()
        {
            // Only 17 values, the same fields as GetLfData without the leading count.
            double[] data = new double[Nfield - 1];

            data[0] = Matno;
            data[1] = Q[0];
            data[2] = Q[1];
            data[3] = Q[2];
            data[4] = Rho;
            data[5] = D[0];
            data[6] = D[1];
            data[7] = D[2];
            data[8] = D[3];
            data[9] = D[4];
            data[10] = D[5];
            data[11] = Ps1;
            data[12] = Ps2;
            data[13] = Damp1;
            data[14] = Damp2;
            data[15] = Alpha1;
            data[16] = Alpha2;
            return data;
        }

        /// <summary>
        /// Gets the expanded symmetric 3x3 D-material matrix, row by row.
        /// </summary>
        /// <returns>double[]{d11, d12, d44, d12, d22, d55, d44, d55, d66}</returns>
        public double[] GetTheExpandedDMatrix()
        {
            // D is stored as d11, d12, d22, d44, d55, d66. This places d44 at positions (1,3) and
            // (3,1), d55 at (2,3) and (3,2), and d66 on the last diagonal, giving a symmetric 3x3
            // matrix.
            return new double[] { D[0], D[1], D[3],
                            D[1], D[2], D[4],
                            D[3], D[4], D[5] };
        }

        #endregion
    }
}
