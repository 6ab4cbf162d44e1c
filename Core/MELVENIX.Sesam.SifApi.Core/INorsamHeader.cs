/*
 * A named header that also exposes an int NSPI value.
 */
namespace MELVENIX.Sesam.SifApi.Core;
public interface INorsamHeader : IBaseHeader
{
    int NSPI { get; }
}
