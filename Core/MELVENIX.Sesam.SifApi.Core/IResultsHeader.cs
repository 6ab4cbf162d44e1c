/*
 * A named header giving one superelement's pointer table position and its reference number.
 */
namespace MELVENIX.Sesam.SifApi.Core;
public interface IResultsHeader : IBaseHeader
{
    long PointerToPointerTableForThisSuperElement { get; }
    int SuperElementReferenceForThisSuperElement { get; }
}
