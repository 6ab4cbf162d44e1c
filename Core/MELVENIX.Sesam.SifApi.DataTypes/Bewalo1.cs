/*
 * Declares the "BEWALO1 " card, adding nothing to ElementWithLoadBase.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [System.Serializable()]
    public class Bewalo1 : ElementWithLoadBase
    {
        public Bewalo1() : base("BEWALO1 ")
        {
        }
    }
}
