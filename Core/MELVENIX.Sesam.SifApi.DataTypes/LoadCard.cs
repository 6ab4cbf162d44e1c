using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// load card which is associated to a load category
    /// All load cards have a Llc parameter
    /// </summary>
    [Serializable]
    public class LoadCard : Card
    {        
        /// <summary>Constructor</summary>
        public LoadCard(string name)
            : base(name)
        { }

        /// <summary>
        /// Gets or sets the load cateory number.
        /// This number is defined by the analyst.
        /// </summary>
        /// <value>
        /// The llc.
        /// </value>
        public virtual int Llc { get; set; }

        /// <summary>Gets the data from the object which represents the card. (Parameter-order is from NASTRANs data-blocks)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetLfData()
        {
            // The base load card has no layout of its own, so every conversion throws; subclasses
            // must override all four methods.
            throw new NotImplementedException("LoadCard.GetLfData");
        }

        /// <summary>Gets the data from the object which represents the card. (SIF-order)</summary>
        /// <returns>Double array containing all the parameters.</returns>
        public override double[] GetSifDataArray()
        {
            throw new NotImplementedException("LoadCard.GetSifDataArray()");
        }

        /// <summary>
        /// Initializes the specified data array from a NASTRAN .f06 file
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public override void Initialize(double[] dataArray)
        {
            throw new NotImplementedException("LoadCard.Initialize");
        }

        /// <summary>
        /// Initializes the specified SIF data array.
        /// </summary>
        /// <param name="dataArray">The data array.</param>
        public override void InitializeSif(double[] dataArray)
        {
            throw new NotImplementedException("LoadCard.InitializeSif");
        }
    }
}
