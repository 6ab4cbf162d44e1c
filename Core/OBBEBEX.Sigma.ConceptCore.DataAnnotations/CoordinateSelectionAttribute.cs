/*
 * Marker attribute with no data, applicable only to properties.
 */
using System;

namespace OBBEBEX.Sigma.ConceptCore.DataAnnotations {
    [AttributeUsage(AttributeTargets.Property)]
    public class CoordinateSelectionAttribute : Attribute {
        public CoordinateSelectionAttribute() {
        }
    }
}
