namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// Extension utility methods for <see cref="WorkspaceObject"/> class.
    /// </summary>
    public static class WorkspaceObjectExtensions
    {
        /// <summary>
        /// Determines whether the WorkspaceObject is attached (i.e. is a descenddant of the root) or not
        /// </summary>
        /// <param name="source">source object</param>
        /// <returns>boolean indicating attach status</returns>
        public static bool IsAttached(this WorkspaceObject source)
        {
            // Attached means the root of the tree is a WorkspaceBase; a tree rooted elsewhere
            // counts as detached.
            return source.GetRoot() is GALDALOR.Sesam.Commons.ConceptCore.WorkspaceBase;
        }

        /// <summary>
        /// Determines whether the WorkspaceObject is detached (i.e. not a descenddant of the root) or not
        /// </summary>
        /// <param name="source">source object</param>
        /// <returns>boolean indicating detach status</returns>
        public static bool IsDetached(this WorkspaceObject source)
        {
            // Always the negation of IsAttached.
            return (source.GetRoot() as GALDALOR.Sesam.Commons.ConceptCore.WorkspaceBase) == null;
        }
    }
}
