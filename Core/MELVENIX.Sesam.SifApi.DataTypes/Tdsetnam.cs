/*
 * Text reference card of type TDSETNAM, fixing the type name for the base class.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [System.Serializable]
    public class Tdsetnam : Textref
    {
        public Tdsetnam(int textRefId, string gsname, string gstext = "") : base(textRefId, gsname, gstext, "TDSETNAM") { }
    }
}
