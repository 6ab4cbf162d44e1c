// Walks the parent/child tree of relational objects, for the concepts and services.
namespace GALDALOR.Commons.ModelCore
{
    public static class RelationalObjectExtensions
    {
        public static IRelationalObject GetParent(this IRelationalObject o) => o.GetParentRelation()?.Target;

        public static IRelationalObject GetRoot(this IRelationalObject o)
        {
            while (o.GetParent() is IRelationalObject parent)
            {
                o = parent;
            }

            return o;
        }

        /// <summary>The object itself (unless includeSelf is false) and its parents up to the root, nearest first: a
        /// top-level report section counts one section (heading 1), and the required parent of a new concept is itself a valid place.</summary>
        public static IEnumerable<IRelationalObject> GetAncestors(this IRelationalObject o, bool includeSelf = true)
        {
            for (var current = includeSelf ? o : o.GetParent(); current != null; current = current.GetParent())
            {
                yield return current;
            }
        }

        public static IRelationalObject GetAncestor(this IRelationalObject o, Func<IRelationalObject, bool> predicate, bool includeSelf = false) =>
            o?.GetAncestors(includeSelf).FirstOrDefault(predicate);

        public static T GetAncestor<T>(this IRelationalObject o, bool includeSelf = false) =>
            o == null ? default : o.GetAncestors(includeSelf).OfType<T>().FirstOrDefault();

        /// <summary>The children, depth first; a child that fails the predicate is skipped with its subtree.</summary>
        public static IEnumerable<IRelationalObject> GetDescendants(this IRelationalObject o, Func<IRelationalObject, bool> predicate, bool includeSelf = false)
        {
            if (includeSelf)
            {
                yield return o;
            }

            foreach (var child in o.GetChildren().Where(predicate))
            {
                foreach (var d in child.GetDescendants(predicate, true))
                {
                    yield return d;
                }
            }
        }

        public static IEnumerable<IRelationalObject> GetDescendants(this IRelationalObject o, bool includeSelf = false) =>
            o.GetDescendants(_ => true, includeSelf);

        public static IEnumerable<T> GetDescendants<T>(this IRelationalObject o, bool includeSelf = false) =>
            o.GetDescendants(includeSelf).OfType<T>();

        public static IRelationalObject GetDescendant(this IRelationalObject o, Func<IRelationalObject, bool> predicate) =>
            o.GetDescendants().FirstOrDefault(predicate);

        /// <summary>Marks the root of the object's tree as modified.</summary>
        public static void SetRootModified(this IRelationalObject o)
        {
            if (o.GetRoot() is IModifiableObject root)
            {
                root.IsModified = true;
            }
        }

        /// <summary>The concept path below the root that IRelationalContainer.Find reads, e.g. "Plots/TensionPlot"; the root gives "".</summary>
        public static string GetPath(this IRelationalObject o) =>
            string.Join("/", o.GetAncestors(true).Reverse().Skip(1).Select(a => (a as GALDALOR.Sesam.Commons.ConceptCore.IConcept)?.Name));
    }
}
