using System;
using System.Diagnostics;
using System.Linq;


namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// MTRSEL is an optional condition card, which defines the local beam axis.
    /// When the MTRSEL card is used, measures shall be taken to ensure that the needed CG materials are defined before use.
    /// </summary>
    [Serializable]
    [DebuggerDisplay("Id = {Elno}   Qrot = {Qrot}   Nlay = {Nlay}")]    
    public class Mtrsel :  SifMaterial
    {        
        /// <summary>Constructor.</summary>
        public Mtrsel()
            : base("MTRSEL  ")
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
        public double Qrot { get; private set; }

        /// <summary>
        /// Gets the number of cross-section
        /// </summary>
        public int Nlay { get; private set; }
        
        /// <summary>
        /// Gets the rotation angles of the sections.
        /// </summary>
        public double[] Oang { get; private set; }

        /// <summary>
        /// Gets the orientation angle of beam axis in [rad]
        /// </summary>
        public double AngleInRadians
        {
            get
            {
                // This is the degrees-to-radians conversion, since pi/4 divided by 45 equals
                // pi/180.
                return (Qrot * Math.Atan(1) / 45.0);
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

            Matno = (int)dataArray[1];
            Elno = Matno;
            Qrot = dataArray[2];
            Nlay = (int)dataArray[3];

            // There are 4 header slots (count, Elno, Qrot, Nlay) plus one angle per section. For
            // example, Nlay 3 gives Nfield 7.
            Nfield = 4 + Nlay;            
            Oang = new double[Nlay];
            int j = 0;
            // Section angles start right after Nlay, at index 4, and the input must hold 4 + Nlay
            // values.
            for (int i = 4; i < 4 + Nlay; i++)            
                Oang[j++] = dataArray[i];                
        }

        /// <summary>
        /// Initializes the specified SIF data array.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public override void InitializeSif(double[] dataArray)
        {           

            Matno = (int)dataArray[0];
            Elno = Matno;
            Qrot = dataArray[1];
            Nlay = (int)dataArray[2];

            // Nfield includes the count slot even for SIF input, so the SIF array is Nfield - 1 =
            // 3 + Nlay long.
            Nfield = 4 + Nlay;
            Oang = new double[Nlay];
            int j = 0;
            for (int i = 3; i < 3 + Nlay; i++)            
                Oang[j++] = dataArray[i];                
        }
        
        /// <summary>Gets the data from the object which represents the card. (Parameter-order is from NASTRANs data-blocks)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetLfData()
        {
            double[] data = new double[Nfield];
            data[0] = Nfield;            
            data[1] = Elno;
            data[2] = Qrot;
            data[3] = Nlay;
            GetOang(4, data);
            return data;
        }

        /// <summary>Gets the data from the object which represents the card. (SIF-order)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetSifDataArray()
        {
            double[] data = new double[Nfield - 1];
            data[0] = Elno;
            data[1] = Qrot;
            data[2] = Nlay;
            GetOang(3, data);
            return data;
        }

        
        /// <summary>
        /// The loop runs to the end of the target array, so the target length must be iStart + Nlay
        /// for Oang to be consumed exactly.
        /// </summary>
        private void GetOang(int iStart, double[] dataArray)
        {
            int j = 0;
            for (int i = iStart; i < dataArray.Length; i++)
                dataArray[i] = Oang[j++];           
        }

        #endregion
    }
}
