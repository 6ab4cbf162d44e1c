/*
 * A concept that reports whether it can build a PlotWizardModel, and builds one.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public interface IProvidesPlotWizardModel : IConcept
{
    bool CanCreatePlotWizardModel();

    PlotWizardModel CreatePlotWizardModel();
}
