/*
 * Marker attribute with no data, applicable only to classes.
 */
using System;

namespace OBBEBEX.Sigma.ConceptCore.ConceptModel {
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NotSelectableAttribute : Attribute {
        public NotSelectableAttribute() {
        }
    }
}
