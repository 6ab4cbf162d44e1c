/*
 * Supplies attribute definitions and per-element attributes for hot spots read from SIF JSON data.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.Insight.Integrator.HotSpotCheck.AttributeProviders
{
    internal interface IHotSpotAttributeProvider
    {
        public ICollection<AttributeDefinition> GetHotSpotAttributeDefinitions();
        public IList<Attribute> GetHotSpotAttributes(SifHotSpotJson element);
        /// <summary>
        /// Returns attributes and their matching values as two lists for the given index.
        /// </summary>
        public (IList<Attribute> Attributes, IList<AttributeValue> Values) GetHotSpotAttributesByRef(SifHotSpotJson element,
            int index);
    }
}
