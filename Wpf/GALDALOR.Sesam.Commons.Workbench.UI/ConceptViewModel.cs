/*
 * Presents a concept hierarchy as a tree of view models that can be filtered by concept type. The
 * constructor wraps every child of a CompositeConcept recursively into allChildren, and that set
 * never changes afterwards. ApplyFilter then fills the visible Children collection with the subset
 * to show. GetConcepts reads the Selected flags back out of the full tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore;
using GALDALOR.Sesam.Commons.PresentationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
	public class ConceptViewModel : ObservableObject , IEquatable<ConceptViewModel>
	{
        #region Fields

        /// <summary>
        /// Complete, unfiltered child list, built once in the constructor; Children is always drawn
        /// from it.
        /// </summary>
        private List<ConceptViewModel> allChildren;

		private ObservableCollection<ConceptViewModel> children;
		private bool isExpanded;
		private bool checkable;
		private bool selected;

		#endregion

		#region Properties

		/// <summary>
		/// Non-composite concepts get an empty list here, so the recursion in ApplyFilter and
		/// GetConcepts stops at leaves.
		/// </summary>
		public IEnumerable<ConceptViewModel> AllChildren => allChildren ?? (allChildren = new List<ConceptViewModel>());

		public ObservableCollection<ConceptViewModel>	Children => children ?? (children = new ObservableCollection<ConceptViewModel>());
		public Concept											Concept { get; }
		public ImageSource										Icon => IconProvider.GetConceptIcon( Concept.GetType() );

		public bool IsExpanded
		{
			get { return isExpanded; }
			set { SetValue( ref isExpanded, value ); }
		}

		public bool Checkable
		{
			get { return checkable; }
			set { SetValue( ref checkable, value ); }
		}

		public bool Selected
		{
			get { return selected; }
			set { SetValue( ref selected, value ); }
		}

		#endregion

		#region Constructors

		public ConceptViewModel(Concept concept)
		{
			Checkable = false;
			Selected = false;

			Concept = concept;

			var cc = concept as CompositeConcept;
			if (cc == null)
			{
				return;
			}

			IsExpanded = true;

			allChildren = cc.Children
							.Select( c => new ConceptViewModel( c ) )
							.ToList();
		}

		#endregion
		#region Methods

		public virtual void ApplyFilter( IList<Type> conceptTypes )
		{
			// Remove disallowed children
			ObservableCollection<ConceptViewModel> c = Children;
			// Contains compares through Equals below, so children whose Concept is no longer among
			// AllChildren are dropped.
			foreach ( ConceptViewModel ch in Children.Where( ch => !AllChildren.Contains( ch ) ).ToList() )
				c.Remove( ch );

			// Remove allowed children without allowed decendants
			int i = 0;
			foreach ( ConceptViewModel child in AllChildren )
			{
				// A child whose concept is an instance of any listed type becomes checkable and is
				// preselected.
				if ( conceptTypes.Any( t=>t.IsInstanceOfType( child.Concept ) ) )
				{
					child.Checkable = true;
					child.Selected = true;
				}

				bool remove = true;

				// Recursion runs first, so the child's own Children already show whether any
				// descendant matched. For example, with types [A], a non-A child holding an A
				// grandchild stays visible but is not checkable.
				child.ApplyFilter( conceptTypes );
				if ( child.Children.Count > 0 )
					remove = false;

				else if ( conceptTypes.Any( t => t.IsInstanceOfType( child.Concept ) ) )
					remove = false;

				if ( remove )
				{
					if ( c.Contains( child ) )
						c.Remove( child );
				}
				else
				{
					// Inserting at i keeps the visible children in the same order as AllChildren.
					if ( !c.Contains( child ) )
						c.Insert( i, child );
					i++;
				}
			}
		}

		public bool Equals( ConceptViewModel other )
		{
			return Concept.Equals(other.Concept);
		}

		/// <summary>
		/// Collects descendants depth-first before this node, adding each concept whose Selected
		/// flag is set, whether or not it is visible.
		/// </summary>
		public IEnumerable<Concept> GetConcepts()
		{
			var list = new List<Concept>();
			foreach ( ConceptViewModel c in AllChildren )
				list.AddRange( c.GetConcepts() );

			if ( Selected )
				list.Add( Concept );

			return list;
		}
        #endregion
    }
}
