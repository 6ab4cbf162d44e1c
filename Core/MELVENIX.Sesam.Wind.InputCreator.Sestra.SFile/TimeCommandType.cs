/*
 * Lists the two time command kinds, TILO and TOUT.
 */
namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile
{
    public enum TimeCommandType
    {
        TILO,
        TOUT
    }
}
