/*
 * Builds a yield model from an element model. It adds one element set per given set name, plus one
 * set with an empty name for the individually listed external element IDs when any are given. An
 * element is included only if it maps between internal and external numbering and has a material;
 * both its checkpoint ID and element ID take the external ID, and its utilization scaling factor
 * is 1.0. Materials in each set are deduplicated by ID, keeping the first one seen.
 */
using MELVENIX.Sesam.Core.Workflow.Sestra;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Core.CLI.Commands.Uls
{
    public class YieldModelGenerator
    {
        /// <summary>
        /// Set names are processed in order. A name with no matching elements still produces a set,
        /// with empty element and material lists.
        /// </summary>
        public static SifYieldModelJson CreateYieldModelFromElementList(IEnumerable<int> elements, IEnumerable<string> elementSetNames, ElementModel elementModel)
        {
            SifYieldModelJson yieldModel = new SifYieldModelJson
            {
                ElementSets = []
            };
            // Create element sets from element set names
            foreach (var setName in elementSetNames)
            {
                Dictionary<int, Material> materialDictionary = [];
                var setElements = new List<SifYieldElementJson>();
                // Yields internal IDs, which are translated to external IDs before they are
                // stored.
                var elementIds = elementModel.GetElementsInternalInSets([setName]);
                foreach (var internalId in elementIds)
                {
                    // Elements without an external mapping or without a material are left out
                    // silently.
                    if (elementModel.InternalToExternalElementIds.TryGetValue(internalId, out var externalId) &&
                        TryGetMaterial(internalId, elementModel, out var material))
                    {
                        setElements.Add(new SifYieldElementJson
                        {
                            CheckPointId = externalId,
                            ElementId = externalId,
                            MaterialId = material.Id,
                            UtilizationScalingFactor = 1.0
                        });
                        // TryAdd keeps the first material seen for each ID, so the Materials list
                        // has one entry per distinct material ID.
                        materialDictionary.TryAdd(material.Id, material);
                    }
                }
                yieldModel.ElementSets.Add(new SifYieldElementSetJson
                {
                    Name = setName,
                    Elements = setElements,
                    Materials = [.. materialDictionary.Values]
                });
            }


            // Create element sets from elements. They all belong to one element set with name = "".
            if (elements.Any())
            {
                {
                    Dictionary<int, Material> materialDictionary = [];
                    var setElements = new List<SifYieldElementJson>();
                    // Duplicate external IDs in the input produce duplicate element entries; only
                    // the materials are deduplicated.
                    foreach (var externalId in elements)
                    {
                        // IDs not present in the model are left out silently, like elements
                        // without a material.
                        if (elementModel.ExternalToInternalElementIds.TryGetValue(externalId, out var internalId) &&
                            TryGetMaterial(internalId, elementModel, out var material))
                        {
                            setElements.Add(new SifYieldElementJson
                            {
                                CheckPointId = externalId,
                                ElementId = externalId,
                                MaterialId = material.Id,
                                UtilizationScalingFactor = 1.0
                            });
                            materialDictionary.TryAdd(material.Id, material);

                        }
                    }
                    yieldModel.ElementSets.Add(new SifYieldElementSetJson
                    {
                        Name = string.Empty,
                        Elements = setElements,
                        Materials = [.. materialDictionary.Values]
                    });
                }
            }

            return yieldModel;
        }
        private static bool TryGetMaterial(int internalElementId, ElementModel elementModel, out Material? materialOut)
        {
            // A null material makes the element count as having none, so the caller skips it.
            materialOut = elementModel.GetMaterialOnInternal(internalElementId);
            return materialOut != null;
        }
    }
}
