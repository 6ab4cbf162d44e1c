using System;

// ReSharper disable InconsistentNaming

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// surface element load card
    /// </summary>
    [Serializable]
    public abstract class PressureAndLineLoadBase : ElementWithLoadBase
    {
        /// <summary>
        /// The subclasses supply the card name that is passed to the base.
        /// </summary>
        protected PressureAndLineLoadBase(string name)
            : base(name)
        { }
        #region PROPERTIES

        /// <summary>
        /// Gets or sets the complx.
        /// </summary>
        /// <value>
        /// The complx (0/1)
        /// </value>
        public int Complx { get; protected set; }

        /// <summary>
        /// Gets or sets the iload.
        /// </summary>
        /// <value>
        /// The Iload array containing 24 ids previously created by using LOADSET, LOADREP or
        /// LOADCOMB cards
        /// </value>
        public double[] Iload { get; protected set; }

        /// <summary>
        /// Gets or sets the intno.
        /// </summary>
        /// <value>
        /// The intno (-1 or a position number)
        /// </value>
        public int Intno { get; protected set; }

        /// <summary>
        /// Gets or sets the layer.
        /// </summary>
        /// <value>
        /// The layer (if there is no layer this is 0)
        /// </value>
        public int Layer { get; protected set; }

        /// <summary>
        /// Gets or sets the lotyp.
        /// </summary>
        /// <value>
        /// lotyp (0/-2/-1/1/2/3)
        /// </value>
        public int Lotyp { get; protected set; }

        /// <summary>
        /// Gets or sets the ndof.
        /// </summary>
        /// <value>
        /// The number of degrees of freedom per unit of line/area
        /// </value>
        public int Ndof { get; protected set; }

        /// <summary>
        /// Gets or sets the rload.
        /// </summary>
        /// <value>
        /// rload (array)
        /// </value>
        public double[] Rload { get; protected set; }
        

        #endregion


    }
}
