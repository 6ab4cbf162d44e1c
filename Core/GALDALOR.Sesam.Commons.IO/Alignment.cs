/*
 * Lists Left, Center and Right alignments, implicitly numbered zero to two.
 */
namespace GALDALOR.Sesam.Commons.IO;

public enum Alignment
{
    Left,

    Center,

    Right
}
