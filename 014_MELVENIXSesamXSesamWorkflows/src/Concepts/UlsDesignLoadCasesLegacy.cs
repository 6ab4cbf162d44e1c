/*
 * UlsDesignLoadCasesLegacy is a disabled concept that keeps a lazily created relational list of
 * UlsDesignLoadCase entries under an AnalysesFolder or CompositeActivity. Each entry in that list
 * is reported as a dependency.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Concepts
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using GALDALOR.Commons.ModelCore;
    using GALDALOR.HydroD.Analysis;
    using GALDALOR.Sesam.Commons.ConceptCore;

    [RequiredParent(typeof(AnalysesFolder), typeof(CompositeActivity))]
    [DisableConcept]
    public class UlsDesignLoadCasesLegacy : Concept
    {
        private RelationalList<UlsDesignLoadCase> designLoadCases;

        public UlsDesignLoadCasesLegacy()
        {
        }

        public UlsDesignLoadCasesLegacy(CompositeConcept parent, string name)
            : base(parent, name)
        {
        }

        [DataMember]
        [Scriptable]
        public RelationalList<UlsDesignLoadCase> DesignLoadCases
        {
            get
            {
                // The list is created on first access and cached, so later reads return the same
                // instance.
                if (this.designLoadCases != null)
                {
                    return this.designLoadCases;
                }

                this.designLoadCases = new RelationalList<UlsDesignLoadCase>(this, "DesignLoadCases", true);
                this.designLoadCases.CollectionChanged += (sender, args) =>
                {
                };

                return this.designLoadCases;
            }
        }

        protected override IEnumerable<object> GetDependencies()
        {
            // Reading DesignLoadCases here creates the list if needed. An empty list yields no
            // dependencies.
            foreach (var unitResponse in this.DesignLoadCases)
            {
                yield return unitResponse;
            }
        }
    }
}
