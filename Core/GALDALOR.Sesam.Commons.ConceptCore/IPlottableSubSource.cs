/*
 * A concept that can return a parent plottable data source provider.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public interface IPlottableSubSource : IConcept
{
    IPlottableDataSourceProvider GetPlottableParentSource();
}
