/*
 * Text reference card of type TDSNCURV, fixing the type name for the base class.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [System.Serializable]
    public class Tdsncurv : Textref
    {
        public Tdsncurv(int textRefId, string gsname, string gstext = "") : base(textRefId, gsname, gstext, "TDSNCURV") { }
    }
}
