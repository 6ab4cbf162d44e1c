/*
 * Mirrors a tree of composite concepts as selectable parent nodes. The constructor wraps every
 * composite child recursively into AllChildren, while Children holds only what the last Filter
 * kept. Filter marks each node that can take a given type and keeps a child only if it is valid or
 * has kept descendants. FindFirstValidParent then searches the filtered tree.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Media;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Public API, change may break external code.")]
    public class ParentViewModel : ObservableObject, IEquatable<ParentViewModel>
    {
        private Concept validParent;
        private bool isExpanded;
        private bool isValidParent;

        public ParentViewModel(CompositeConcept concept, Concept parent = null)
        {
            IsExpanded = true;

            Concept = concept;
            Children = new ObservableCollection<ParentViewModel>();
            // Non-composite children are skipped, and every descendant gets the same optional
            // parent.
            AllChildren = concept.Children.Where(c => c is CompositeConcept).Select(c => new ParentViewModel((CompositeConcept)c, parent)).ToList();
            this.validParent = parent;
        }

        public System.Collections.Generic.IEnumerable<ParentViewModel> AllChildren { get; }
        public ObservableCollection<ParentViewModel> Children { get; }
        public CompositeConcept Concept { get; }

        public ImageSource Icon
        {
            get { return IconProvider.GetConceptIcon(Concept.GetType()); }
        }

        public bool IsExpanded
        {
            get { return this.isExpanded; }
            set
            {
                SetValue(ref this.isExpanded, value);
            }
        }

        public bool IsValidParent
        {
            get { return this.isValidParent; }
            set { SetValue(ref this.isValidParent, value); }
        }

        public Concept ValidParent
        {
            get { return this.validParent; }
            set { SetValue(ref this.validParent, value); }
        }

        public bool Equals(ParentViewModel other)
        {
            return Concept.Equals(other?.Concept);
        }

        public void Filter(Type type)
        {
            IsValidParent = Concept.CanAdd(type, throwException: false);
            if (ValidParent != null)
            {
                // When ValidParent is set, a node that can take the type still fails unless
                // ValidParent is among its concept's ancestors.
                IsValidParent = IsValidParent && Concept.GetAncestors().Contains(ValidParent);
            }

            // Children is rebuilt from AllChildren on each call, so filtering with another type
            // can bring back hidden nodes.
            Children.Clear();

            foreach (var child in AllChildren)
            {
                child.Filter(type);
                // An invalid node whose only valid descendant is two levels down stays listed, so
                // that descendant can be reached.
                if (child.Children.Count > 0 || child.IsValidParent)
                {
                    Children.Add(child);
                }
            }
        }

        public ParentViewModel FindFirstValidParent()
        {
            // A pre-order search in which the node wins over its children; it only walks filtered
            // Children, so call Filter first.
            if (IsValidParent)
            {
                return this;
            }

            foreach (var child in Children)
            {
                var validParent = child.FindFirstValidParent();
                if (validParent != null)
                {
                    return validParent;
                }
            }

            return null;
        }
    }
}
