/*
 * Folder concepts: Folder hands construction to CompositeConcept and reports as dependencies those
 * children that implement IWorkspaceObject. The filtering folders add a subfolder rule, which
 * FilteringLeafFolder fixes to false for itself and every subclass, such as WizardsFolder.
 */
using System.Collections.Generic;
using System.Linq;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public abstract class FilteringFolder : Folder
	{
		protected FilteringFolder()
			: base()
		{
		}

		protected FilteringFolder(CompositeConcept parent, string name)
			: base(parent, name)
		{
		}

		public virtual bool AllowsSubFolders() => true;
	}

	public abstract class FilteringLeafFolder : FilteringFolder
	{
		protected FilteringLeafFolder()
			: base()
		{
		}

		protected FilteringLeafFolder(CompositeConcept parent, string name)
			: base(parent, name)
		{
		}

		public sealed override bool AllowsSubFolders() => false;
	}

	public class Folder : CompositeConcept
	{
		public Folder()
			: base()
		{
		}

		public Folder(CompositeConcept parent, string name)
			: base(parent, name)
		{
		}

		/// <summary>
		/// Yields lazily in child order and skips children that are not workspace objects.
		/// </summary>
		protected override IEnumerable<object> GetDependencies()
		{
			foreach (var concept in Children.OfType<IWorkspaceObject>())
				yield return concept;
		}
	}

	public class WizardsFolder : FilteringLeafFolder
	{
		public WizardsFolder()
			: base()
		{
		}

		public WizardsFolder(CompositeConcept parent, string name)
			: base(parent, name)
		{
		}
	}
}
