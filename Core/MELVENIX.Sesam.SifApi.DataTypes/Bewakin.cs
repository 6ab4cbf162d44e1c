/*
 * Declares the "BEWAKIN " card, adding nothing to ElementWithLoadBase.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [System.Serializable()]
    public class Bewakin : ElementWithLoadBase
    {
        public Bewakin() : base("BEWAKIN ")
        {
        }
    }
}
