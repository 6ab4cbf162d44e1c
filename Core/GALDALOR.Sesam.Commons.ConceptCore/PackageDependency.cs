/*
 * Holds a package Id and Version and converts them to and from the "id;version" string.
 */
namespace GALDALOR.Sesam.Commons.ConceptCore
{
	public class PackageDependency
	{
		public string Id { get; set; }
		public string Version { get; set; }

		public override string ToString()
		{
			return CreateId(Id, Version);
		}


		public static PackageDependency Parse(string s)
		{
			// Only the first two tokens are used: "a;1;x" gives Id "a" and Version "1". A string
			// with no ';' throws IndexOutOfRangeException at tokens[1].
			var tokens = s.Split(';');
			return new PackageDependency {Id = tokens[0], Version = tokens[1]};
		}


		public static string CreateId(string id, string version)
		{
			return $"{id};{version}";
		}
	}
}
