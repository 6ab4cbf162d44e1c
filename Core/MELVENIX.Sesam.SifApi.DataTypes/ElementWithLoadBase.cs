/*
 * Base for load cards tied to an element number Elno, which subclasses set. It overrides Card's
 * throwing default so the card's two-integer index is the pair (Llc, Elno).
 */
using MELVENIX.Sesam.SifApi.Core;
using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    public class ElementWithLoadBase : LoadCard
    {
        #region Constructors

        public ElementWithLoadBase(string name) : base(name) { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Get the element/superelement number
        /// </summary>
        public int Elno { get; protected set; }

        #endregion Properties

        public override ComparablePair<int> GetTheDoubleIntIndex()
        {
            // Llc comes first and Elno second, so the order inside the pair is fixed.
            return new ComparablePair<int>(Llc, Elno);
        }
    }
}
