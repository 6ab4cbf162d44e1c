using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

/// <summary>
/// The von Mises stress of a result point's stress components (named by their RDSTRESS
/// components; a component that is not given counts as zero).
/// </summary>
public static class VonMisesStressComputer
{
    public static double ComputeVonMisesStresses(double[] stresses, IList<FiniteElementResultDescription> components)
    {
        double Component(RdstressCompRef component)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i].ComponentNumber == (int)component)
                {
                    return stresses[i];
                }
            }

            return 0.0;
        }

        return EffectiveStressVariants.VonMises(
            Component(RdstressCompRef.Sigxx), Component(RdstressCompRef.Sigyy), Component(RdstressCompRef.Sigzz),
            Component(RdstressCompRef.Tauxy), Component(RdstressCompRef.Tauxz), Component(RdstressCompRef.Tauyz));
    }
}
