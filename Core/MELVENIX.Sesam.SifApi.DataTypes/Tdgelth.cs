/*
 * Text reference card whose type name TDGELTH is padded with a space to eight characters.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [System.Serializable]
    public class Tdgelth : Textref
    {
        public Tdgelth(int textRefId, string gsname, string gstext = "") : base(textRefId, gsname, gstext, "TDGELTH ") { }
    }
}
