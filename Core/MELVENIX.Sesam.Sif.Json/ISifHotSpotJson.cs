/*
 * Read-only contract for a named hot spot that combines its point, patch, weld normal line, weld
 * direction and definition.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public interface ISifHotSpotJson
    {
        public string Name { get; }
        public HotSpotJson HotSpot { get; }
        public HotSpotPatchJson HotSpotPatch { get; }
        public WeldNormalLineJson WeldNormalLine { get; }
        public WeldNormalLineJson WeldDirection { get; }
        public HotSpotDefinitionJson HotSpotDefinition { get; }
        
    }
}
