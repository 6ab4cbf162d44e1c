/*
 * A named header that also carries seven settable long fields alongside the IBaseHeader members.
 */
namespace MELVENIX.Sesam.SifApi.Core;
public interface IAllocateHeader : IBaseHeader
{
    long IALOP { get; set; }
    long IPFILE { get; set; }
    long IPSL { get; set; }
    long IPSEL { get; set; }
    long IPBEL { get; set; }
    long IPLU { get; set; }
    long IPAFI { get; set; }
}
