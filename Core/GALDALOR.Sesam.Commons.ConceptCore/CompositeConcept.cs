/*
 * Models a tree node whose children live in a lazily created relational list, and decides which
 * concept types may be placed under it. CanAdd starts at this item, climbs past folders to the
 * first non-folder concept or workspace, and combines type attributes read by reflection into
 * either a yes/no answer or a localized ConceptException. IsChildValid and the interface Add run
 * name and attachment checks before deferring to CanAdd, while the public Add appends without
 * checks. After deserialization, the callback is forwarded to each child.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ConceptCore.ConceptModel;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public abstract class CompositeConcept : Concept, ICompositeConcept
	{
		protected static readonly Type FolderType = typeof(Folder);
		protected static readonly Type FilteringFolderType = typeof(FilteringFolder);
		protected static readonly Type WorkspaceType = typeof(WorkspaceBase);

		private RelationalList<Concept> children;
		private bool isExpanded;

		protected CompositeConcept()
		{ }

		protected CompositeConcept(CompositeConcept parent, string name)
			: base(parent, name)
		{ }

		private enum LocalizationKeys
		{
			InvalidInstanceCount,
			InvalidParent,
			InvalidCategory,
			InvalidHierarchyLevel
		}

		#region Children from ICompositeConcept

		[Browsable(false), DataMember, Scriptable(true)]
		public RelationalList<Concept> Children
		{
			get
			{
				if (children == null)
				{
					children = new RelationalList<Concept>(this, "Children");
				}

				return children;
			}
		}

		#endregion

		#region IsExpanded

		[Browsable(false), DefaultValue(false), DataMember]
		public bool IsExpanded
		{
			get { return isExpanded; }
			set
			{
				// The change notification fires only on a real change, carrying the old and new
				// value; assigning the same value is silent.
				if (isExpanded != value)
				{
					var oldValue = isExpanded;
					isExpanded = value;
					RaisePropertyChanged(oldValue, value, "IsExpanded");
				}
			}
		}

		#endregion

		/// <summary>
		/// Checks whether a child of the given type may be placed under this item; returns false
		/// or, when throwException is true, throws a ConceptException with a localized message.
		/// includeMultiplicityCheck turns off the instance count checks only.
		/// </summary>
		/// <summary>Adds the concept to the children.</summary>
		public void Add(Concept concept)
		{
			// This appends without calling CanAdd or IsChildValid; the explicit
			// ICompositeConcept.Add below is the checked path.
			Children.Add(concept);
		}

		/// <summary>
		/// The rules run in order. Workspace types are refused and the exact Folder type is
		/// accepted, while Folder subclasses face every check. Then the multiplicity,
		/// hierarchy-depth and one-child-of-type limits can each reject. Finally, the parent's
		/// valid child list or the child's required-parent attribute must allow it.
		/// </summary>
		public virtual bool CanAdd(Type childType, bool throwException = false, bool includeMultiplicityCheck = true)
		{
			// Never allow embedding a workspace (e.g. defining a Location) base within a concept
			if (WorkspaceType.IsAssignableFrom(childType))
				return false;
			// The folders are always allowed
			if (childType == FolderType)
				return true;

			var multiplicity = childType.GetAttribute<ConceptMultiplicityAttribute>();
			if (multiplicity != null)
			{
				var parent = GetFirstNonFolderAncestor(true);
				var maxInstances = multiplicity.Maximum;

				if (maxInstances <= 0)
					return false;

				if (includeMultiplicityCheck)
				{
					var minInstances = multiplicity.Minimum;
					// This counts existing instances of exactly childType, plus one for the
					// newcomer. Example: with Maximum 2 and two existing, 3 > 2 rejects; with one
					// existing, 2 passes.
					var count = parent.FindAll(c => c.GetType() == childType) // same type
						.Count() + 1;
					if (count > maxInstances)
					{
						if (throwException)
						{
							throw new ConceptException(this.FormatLocalizedString(typeof(CompositeConcept),
								LocalizationKeys.InvalidInstanceCount, GetType().Name, minInstances, maxInstances,
								childType.Name));
						}

						return false;
					}
				}
			}

			var hierarchyLevelAttribute = GetType().GetAttribute<ConceptHierarchyLevelAttribute>();
			// Depth is limited only when nesting an item of exactly this item's own type; other
			// child types skip this check.
			if (hierarchyLevelAttribute != null && GetType() == childType)
			{
				// Only checking recursive entries here.
				var ancestorCount = CountAncestorsOfType(GetType());
				// Ancestors are counted by exact type, this item included, so Maximum 2 rejects adding
				// once this item and one ancestor are of its type.
				if (ancestorCount >= hierarchyLevelAttribute.Maximum)
				{
					if (throwException)
					{
						throw new ConceptException(this
							.FormatLocalizedString(typeof(CompositeConcept), LocalizationKeys.InvalidHierarchyLevel,
								GetType().Name, hierarchyLevelAttribute.Maximum, childType.Name));
					}

					return false;
				}
			}

			// This returns this item unless it is a folder; for folders it climbs upward. It
			// yields null when the climb reaches a workspace or the root, including when this item
			// is itself a workspace.
			var parentConcept = GetFirstNonFolderAncestor(false);
			// Always peek at first not-folder ancestor to find constraint on this level

			ValidConceptChildTypesAttribute parentValidChildren = null;
			if (parentConcept != null)
			{
				parentValidChildren = parentConcept.GetType().GetAttribute<ValidConceptChildTypesAttribute>();
				var childTypeInstanceCountAttribute =
					parentConcept.GetType().GetAttribute<OnlyOneChildOfTypeAttribute>();
				if (childTypeInstanceCountAttribute != null &&
					childTypeInstanceCountAttribute.ChildType.IsAssignableFrom(childType))
				{
					if (includeMultiplicityCheck)
					{
						// Since parentConcept is non-null here, this returns that same item. Any
						// existing instance of the attribute's ChildType, subclasses included,
						// rejects the newcomer, reported as a 0..1 instance count error.
						var parentWorkspaceBase = GetFirstNonFolderAncestor(true);
						var count = parentWorkspaceBase.FindAll(c =>
								childTypeInstanceCountAttribute.ChildType.IsInstanceOfType(c))
							.Count();
						if (count > 0)
						{
							if (throwException)
							{
								throw new ConceptException(this.FormatLocalizedString(typeof(CompositeConcept),
									LocalizationKeys.InvalidInstanceCount, GetType().Name, 0, 1, childType.Name));
							}

							return false;
						}
					}
				}
			}

			var requiredParent = childType.GetAttribute<RequiredParentAttribute>();

			// The grounds below are OR-ed: any one that holds accepts the child.
			var result = false;
			if (parentValidChildren != null)
			{
				result |= parentValidChildren.Types.Any(t => t.IsAssignableFrom(childType));
			}

			if (requiredParent != null)
			{
				// The requirement is met when this item is an instance of any listed type,
				// subclasses included.
				result |= requiredParent.Types.Any(pt => pt.IsInstanceOfType(this));
				if (!requiredParent.RequireDirectParent)
				{
					// Without the direct-parent requirement, the nearest non-folder item or the
					// enclosing workspace may also match.
					result |= HasAncestorOfType(requiredParent.Types);
				}
			}

			if (parentValidChildren == null && requiredParent == null)
			{
				// With no constraint on either side, a child is accepted only where parentConcept
				// is null, such as in a folder directly under a workspace; under an ordinary
				// concept it is refused.
				result |= parentConcept == null;
			}

			if (!result && throwException)
			{
				throw new ConceptException(this.FormatLocalizedString(typeof(CompositeConcept),
					LocalizationKeys.InvalidParent, Name, childType.Name));
			}

			return result;
		}

		public bool IsChildValid(Concept child, bool throwException = true)
		{
			if (child == null)
			{
				throw new ArgumentNullException("child");
			}
			// reject if parent not null
			if (child.GetParent() != null)
			{
				if (throwException)
				{
					throw new InvalidOperationException("The child is already attached to a concept parent.");
				}
			}

			// reject if any existing child has the same name    
			if (Children.FirstOrDefault(c => c.Name == child.Name) != null)
			{
				if (throwException)
				{
					throw new InvalidOperationException("The name of the child already exists.");
				}

				return false;
			}

			// reject if concept already exists
			if (Children.Contains(child) || child.GetParent() != null)
			{
				if (throwException)
				{
					throw new InvalidOperationException("The specified child is already attached to this parent.");
				}

				return false;
			}

			// The default includeMultiplicityCheck of true applies, so instance limits are
			// enforced.
			return CanAdd(child.GetType(), throwException);
		}


		/// <summary>
		/// Return a unique name according to the naming scheme based on the type name and an avilable number.
		/// </summary>
		public string SuggestConceptName(Type childConceptType)
		{
			return GetConceptNameGenerator()
				.GenerateConceptName(this, childConceptType);
		}

		public string SuggestConceptName(string newName)
		{
			return GetConceptNameGenerator()
				.GenerateConceptName(this, newName);
		}

		private static ConceptModel.IConceptNameGenerator GetConceptNameGenerator()
		{
			return new ConceptNameGenerator();
		}


		public int CountAncestorsOfType(Type type)
		{
			// Only exact runtime types match; subclasses of type are not counted.
			return this
				.GetAncestors()
				.Count(p => p.GetType() == type);
		}

		#region Add from ICompositeConcept

		void ICompositeConcept.Add(IConcept concept)
		{
			// A non-Concept argument makes this cast throw InvalidCastException.
			var c = (Concept)concept;

			// Because throwException is true, a refused type raises ConceptException rather than
			// being skipped silently.
			if (CanAdd(c.GetType(), true))
			{
				Children.Add(c);
			}
		}

		#endregion

		#region OnDeserialized

		protected override void OnDeserialized()
		{
			base.OnDeserialized();

			// Base handling runs first, then each child receives the callback in list order.
			foreach (var concept in Children)
			{
				((IRelationalObject)concept).OnDeserialized();
			}
		}

		#endregion OnDeserialized

		private static bool IsFolder(Concept concept)
		{
			return FolderType.IsInstanceOfType(concept);
		}

		private Concept GetFirstNonFolderAncestor(bool includeWorkspace)
		{
			var ancestor = this;
			// The loop halts at the first workspace it meets, so a workspace is returned only by
			// the check below.
			while (ancestor != null && !(ancestor is WorkspaceBase))
			{
				if (!IsFolder(ancestor))
				{
					return ancestor;
				}

				ancestor = ancestor.GetParent();
			}

			if (includeWorkspace && ancestor is WorkspaceBase)
			{
				return ancestor;
			}

			return null;
		}

		private bool HasAncestorOfType(IEnumerable<Type> validAncestorTypes)
		{
			// Only the single nearest non-folder item or workspace is tested, not every ancestor.
			var parent = GetFirstNonFolderAncestor(true);
			if (parent == null)
				return false;

			var parentType = parent.GetType();
			return validAncestorTypes.Any(pt => pt.IsAssignableFrom(parentType));
		}
	}
}
