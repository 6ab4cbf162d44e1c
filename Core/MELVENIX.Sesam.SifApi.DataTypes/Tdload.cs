/*
 * Text reference card whose type name TDLOAD is padded with spaces to eight characters.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [System.Serializable]
    public class Tdload : Textref
    {
        public Tdload(int textRefId, string gsname, string gstext = "") : base(textRefId, gsname, gstext, "TDLOAD  ") { }
    }
}
