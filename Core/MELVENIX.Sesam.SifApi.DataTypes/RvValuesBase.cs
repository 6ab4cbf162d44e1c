using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    /// <summary>
    /// Base of the result value cards: the result case reference and whether values are complex.
    /// </summary>
    [Serializable]
    public class RvValuesBase : Card
    {
        public RvValuesBase(string name) : base(name) { }

        /// <summary>Internal result case reference (IRES).</summary>
        public int Ires { get; set; }

        /// <summary>0 for real values, 1 for complex values (ICOMPL).</summary>
        public int Icompl { get; set; }

        /// <summary>Only 0 (real) and 1 (complex) are valid; any other value throws.</summary>
        protected static int ValidateIcompl(int icompl)
        {
            if (icompl is (int)ComplexReal.Real or (int)ComplexReal.Complex)
            {
                return icompl;
            }

            throw new ArgumentOutOfRangeException(nameof(icompl), icompl, "Icompl must be 0 (real) or 1 (complex).");
        }
    }
}
