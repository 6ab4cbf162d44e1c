/*
 * Groups an element's principal stress series with its properties, the fatigue checks on it and
 * the stress computer, so they can travel together as one message.
 */
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class ElementPrincipalStressChecks
    {
        public ElementPrincipalStress ElementPrincipalStress { get; set; }

        public SestraElementProperties? ElementProperties { get; set; }

        public List<ElementCheck>? Checks { get; set; }

        public ISesamCoreElementStressComputer StressComputer { get; set; }
    }
}
