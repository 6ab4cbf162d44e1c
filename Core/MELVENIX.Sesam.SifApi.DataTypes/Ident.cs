using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// IDENT is an optional feed back - card which defines the contents of the load file upfront in order to simplify further processing.
    /// </summary>
    [Serializable]
    public class Ident : Card
    {        
        /// <summary>Constructor</summary>
        public Ident()
            : base("IDENT   ")
        {
            // These are the defaults for a card built without data.
            this.Seltyp = 1;
            this.Slevel = 1;
            this.Selmod = 3;
        }

        /// <summary>Constructor</summary>
        public Ident(double[] dataArray,
                            bool isSifFormattedData = true)
            : base("IDENT   ")
        {
            if (isSifFormattedData)
            {
                this.InitializeSif(dataArray);
            }
            else
            {
                Initialize(dataArray);
            }
        }

        /// <summary>
        /// Gets or sets the selmod.
        /// </summary>
        /// <value>
        /// The selmod.
        /// </value>
        public int Selmod { get; private set; }

        /// <summary>
        /// Gets or sets the seltyp.
        /// </summary>
        /// <value>
        /// The seltyp.
        /// </value>
        public int Seltyp { get; private set; }

        /// <summary>
        /// Gets or sets the slevel.
        /// </summary>
        /// <value>
        /// The slevel.
        /// </value>
        public int Slevel { get; private set; }

        /// <summary>Gets the data from the object which represents the card. (Parameter-order is from NASTRANs data-blocks)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetLfData()
        {
            // Slot 0 is the field count, 4, and it is not taken from Nfield. The SIF array below
            // leaves it out.
            return new[] { 4.0, Slevel, Seltyp, Selmod };
        }

        /// <summary>Gets the data from the object which represents the card. (SIF-order)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetSifDataArray()
        {
            return new double[] { Slevel, Seltyp, Selmod };
        }

        /// <summary>
        /// Initializes the specified data array from a NASTRAN .f06 file
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public sealed override void Initialize(double[] dataArray)
        {
            // Index 0 holds the count, so the fields start at index 1.
            Slevel = (int)dataArray[1];
            Seltyp = (int)dataArray[2];
            Selmod = (int)dataArray[3];
        }

        /// <summary>
        /// Initializes the specified SIF data array.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public sealed override void InitializeSif(double[] dataArray)
        {
            Slevel = (int)dataArray[0];
            Seltyp = (int)dataArray[1];
            Selmod = (int)dataArray[2];
        }
    }
}
