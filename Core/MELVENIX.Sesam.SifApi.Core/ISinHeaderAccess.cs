/*
 * Gets and sets header values: MRC, the highest address holding valid data, and an ipfile value
 * per iref.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    public interface ISinHeaderAccess
    {
        long MRC { get; set; }
        long HighestAddressInFileContainingValidData { get; set; }
        void SetIpFile(int iref, long ipfile);
        long GetIpFile(int iref);
    }
}
