/*
 * Text reference card of type TDPVFATD; the parameterless constructor sets id -1 with empty name
 * and text.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [System.Serializable]
    public class Tdpvfatd : Textref
    {
        public Tdpvfatd() : base(-1,"","", "TDPVFATD")
        {
        }
        public Tdpvfatd (int textRefId, string gsname, string gstext = "") : base(textRefId, gsname, gstext, "TDPVFATD") { }
    }
}
