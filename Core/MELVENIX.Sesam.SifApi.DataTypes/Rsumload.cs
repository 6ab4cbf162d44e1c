using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// A sum of load for a result case.<para/>
    /// Not in modelfile, but in the results file.
    /// </summary>
    [Serializable]
    public class Rsumload : Rsum
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Rsumload():base(DataDeckTypes.RSUMLOAD)
        {
            // Parameterless construction always gives a real card. Use the other constructor for
            // complex data.
            Icompl = (int)ComplexReal.Real;
        }
        /// <summary>
        /// A constucuter that sets the icompl value
        /// </summary>
        /// <param name="icompl">0 (real) or 1 (compex).</param>
        public Rsumload(int icompl) : base(DataDeckTypes.RSUMLOAD)
        {
            Icompl = ValidateIcompl(icompl);
        }
    }
}
