/*
 * Six read-only long addresses, each named after the header field that it locates.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public interface IAllocateHeaderWriter
{
    long AddressToIPSL { get; }
    long AddressToIPSEL { get; }
    long AddressToIPBEL { get; }
    long AddressToIPHU { get; }
    long AddressToIPLU { get; }
    long AddressToIPAFI { get; }
}
