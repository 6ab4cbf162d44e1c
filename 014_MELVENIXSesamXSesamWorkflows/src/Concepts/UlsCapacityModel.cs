/*
 * Subclass of CapacityModel that adds no behavior and only writes a deprecation notice to the
 * console each time an instance is built.
 */
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts;

[HideFromAddConceptContextMenu]
[SerializeAsType(typeof(CapacityModel))]
public class UlsCapacityModel : CapacityModel
{
    public UlsCapacityModel()
    {
        Console.WriteLine("UlsCapacityModel is deprecated. Concept is changed to CapacityModel.\n");
    }
    /// <summary>
    /// The base constructor runs first, so the notice prints after the concept is set up.
    /// </summary>
    public UlsCapacityModel(CompositeConcept parent, string name) :base(parent, name)
    {
        Console.WriteLine("UlsCapacityModel is deprecated. Concept is changed to CapacityModel.\n");
    }
}
