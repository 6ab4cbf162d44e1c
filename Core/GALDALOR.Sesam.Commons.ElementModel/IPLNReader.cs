/*
 * Declares one operation that produces a SectionModel from some reader source.
 */
using System.Diagnostics.CodeAnalysis;

namespace GALDALOR.Sesam.Commons.ElementModel
{
    public interface IPLNReader
    {
        SectionModel ReadSectionModel();
    }
}
