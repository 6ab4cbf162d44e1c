using System;
using System.Diagnostics;


namespace MELVENIX.Sesam.SifApi.DataTypes
{

    /// <summary>
    /// MTRMEL is an optional condition card, which defines the coordinate frame of reference for stress components in beam elements.
    /// When the MTRMEL card is used, measures shall be taken to ensure that the needed CG materials are defined before use.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Id = {Elno}   Oang = {Oang}")]    
    public class Mtrmel : SifMaterial
    {
        /// <summary>Constructor.</summary>
        public Mtrmel()
            : base("MTRMEL  ")
        {
        }

        #region PROPERTIES

        /// <summary>
        /// Gets the identification of the beam element, corresponding to matno for MTRMEL.
        /// </summary>
        public int Elno { get; private set; }

        /// <summary>
        /// Gets the orientation angle of beam axis in [deg.]
        /// </summary>
        public double Oang { get; private set; }

        /// <summary>
        /// Gets the orientation angle of beam axis in [rad]
        /// </summary>
        public double AngleInRadians
        {
            get
            {
                // Atan(1) is pi/4, so dividing by 45 converts degrees to radians. For example, 90
                // deg gives pi/2.
                return Oang * Math.Atan(1) / 45.0;
            }
        }

        #endregion

        #region ABSTRACT

        /// <summary>
        /// Initializes the specified data array from a NASTRAN .f06 file
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public override void Initialize(double[] dataArray)
        {
            // The count slot, Elno and Oang make 3 slots.
            Nfield = 3;            

            Matno = (int)dataArray[1];
            // Elno and Matno always hold the same number, the beam element id.
            Elno = Matno;
            Oang = dataArray[2];
        }

        /// <summary>
        /// Initializes the specified SIF data array.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public override void InitializeSif(double[] dataArray)
        {
            Nfield = 3;

            Matno = (int)dataArray[0];
            Elno = Matno;
            Oang = dataArray[1];
        }

        /// <summary>Gets the data from the object which represents the card. (Parameter-order is from NASTRANs data-blocks)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetLfData()
        {
            double[] data = new double[Nfield];
            data[0] = Nfield;            
            data[1] = Elno;
            data[2] = Oang;            
            return data;
        }

        /// <summary>Gets the data from the object which represents the card. (SIF-order)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetSifDataArray()
        {
            double[] data = new double[Nfield - 1];
            data[0] = Elno;
            data[1] = Oang;
            return data;
        }

        #endregion
    }
}
