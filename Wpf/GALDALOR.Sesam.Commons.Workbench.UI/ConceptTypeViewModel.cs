/*
 * Wraps a concept Type for a type picker, exposing its icon and name. Equality and hashing use
 * only the wrapped Type, so two wrappers of the same Type match in lists, selections and hash
 * sets.
 */
using GALDALOR.Sesam.Commons.PresentationCore;
using System;
using System.Windows.Media;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    public class ConceptTypeViewModel : IEquatable<ConceptTypeViewModel>
    {
        public ConceptTypeViewModel(Type t)
        {
            Type = t;
        }

        public ImageSource Icon
        {
            get { return IconProvider.GetConceptIcon(Type); }
        }

        public string Name
        {
            get { return Type.Name; }
        }

        public Type Type { get; }

        public override bool Equals(object obj)
        {
            var other = obj as ConceptTypeViewModel;
            // A null or non-wrapper argument is unequal.
            return other != null && Type == other.Type;
        }

        public bool Equals(ConceptTypeViewModel obj)
        {
            return obj != null && Type == obj.Type;
        }

        public override int GetHashCode()
        {
            return Type.GetHashCode();
        }
    }
}
