/*
 * Text reference card whose type name TDSECT is padded with spaces to eight characters.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [System.Serializable]
    public class Tdsect : Textref
    {
        public Tdsect(int textRefId, string gsname, string gstext = "") : base(textRefId, gsname, gstext, "TDSECT  ") { }
    }
}
