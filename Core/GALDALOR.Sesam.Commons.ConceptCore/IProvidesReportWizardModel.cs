/*
 * A concept that reports whether it can build a ReportWizardModel, and builds one.
 */
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public interface IProvidesReportWizardModel : IConcept
{
    bool CanCreateReportWizardModel();

    ReportWizardModel CreateReportWizardModel();
}
