/*
 * Attribute for fields holding a read-only integer Order fixed at construction.
 */
using System;

namespace OBBEBEX.Sigma.ConceptCore.DataAnnotations {
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EnumDisplayOrderAttribute : Attribute {
        public EnumDisplayOrderAttribute(int order) {
            Order = order;
        }

        public int Order { get; }
    }
}
