/*
 * Text reference card of type TDFATDAM; the parameterless constructor sets id -1 with empty name
 * and text.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [System.Serializable]
    public class Tdfatdam : Textref
    {
        public Tdfatdam() : base(-1,"","", "TDFATDAM")
        {
        }
        public Tdfatdam (int textRefId, string gsname, string gstext = "") : base(textRefId, gsname, gstext, "TDFATDAM") { }
    }
}
