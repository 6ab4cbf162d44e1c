/*
 * Holds a list of package dependencies, which the constructor creates empty so callers can add to
 * it at once.
 */
using System.Collections.Generic;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class Dependencies
	{

		public Dependencies()
		{
			Packages = new List<PackageDependency>();
		}


		public List<PackageDependency> Packages { get; set; }
	}
}
