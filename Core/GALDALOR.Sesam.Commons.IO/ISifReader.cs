/*
 * Reads SifCard items one by one, may return null, reports line.
 */
namespace GALDALOR.Sesam.Commons.IO;

#nullable enable
public interface ISifReader
{
    SifCard? ReadCard();

    int CurrentLineNumber { get; }
}
