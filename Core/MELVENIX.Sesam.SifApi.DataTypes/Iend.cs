using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// IEND is a feedback card at the end of every load set.
    /// </summary>
    [Serializable]
    public class Iend : Card
    {        
        /// <summary>Constructor</summary>
        public Iend()
            : base ("IEND    ")
        { }
        
        /// <summary>Constructor</summary> 
        public Iend(double[] dataArray,
                            bool isSifFormattedData = true)
            : base("IEND    ")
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
        /// Gets or sets the cont.
        /// </summary>
        /// <value>
        /// The cont.
        /// </value>
        public int Cont { get; private set; }

        /// <summary>Gets the data from the object which represents the card. (Parameter-order is from NASTRANs data-blocks)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetLfData()
        {
            // There are five slots: the count, Cont, and three zero slots that are always written
            // as zero.
            return new[] { 5.0, Cont, 0, 0, 0 };
        }

        /// <summary>Gets the data from the object which represents the card. (SIF-order)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetSifDataArray()
        {
            // Only Cont is kept; the other three SIF fields are written as zeros.
            return new[] { Cont, 0.0, 0.0, 0.0 };
        }

        /// <summary>
        /// Initializes the specified data array from a NASTRAN .f06 file
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public sealed override void Initialize(double[] dataArray)
        {
            Cont = (int)dataArray[1];            
        }

        /// <summary>
        /// Initializes the specified SIF data array.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public sealed override void InitializeSif(double[] dataArray)
        {
            // Only the first value is read, and any trailing fields are ignored.
            Cont = (int)dataArray[0];            
        }
    }
}
