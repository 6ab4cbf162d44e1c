/*
 * Joins the plottable, data-source-provider and referencable contracts, adding a CreatePlotConcept
 * call that returns nothing.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public interface IPlotConverter : IPlottable, IPlottableDataSourceProvider, IReferencableConcept
{
    void CreatePlotConcept();
}
