using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// A sum of reactions for a result case.<para/>
    /// Not in modelfile, but in the results file.
    /// </summary>
    [Serializable]
    public class Rsumreac : Rsum
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Rsumreac() : base(DataDeckTypes.RSUMREAC)
        {
            // Parameterless construction always gives a real card. Use the other constructor for
            // complex data.
            Icompl = (int)ComplexReal.Real;
        }
        /// <summary>
        /// A constucuter that sets the icompl value
        /// </summary>
        /// <param name="icompl">0 (real) or 1 (compex).</param>
        public Rsumreac(int icompl) : base(DataDeckTypes.RSUMREAC)
        {
            Icompl = ValidateIcompl(icompl);
        }
    }
}
