using System;

namespace MELVENIX.ApplicationVersionManager.Core.Log.Util
{
    /// <summary>
    /// No-op SecurityContext, shared through Instance; the private constructor stops further
    /// instances.
    /// </summary>
    public sealed class NullSecurityContext : SecurityContext
    {

        /// <summary>
        /// The singleton instance of the <c>NullSecurityContext</c>.
        /// </summary>
        /// <remarks>
        /// The singleton instance of the <c>NullSecurityContext</c>.
        /// </remarks>
        /// <value>
        /// The singleton instance of the <c>NullSecurityContext</c>.
        /// </value>
        public static readonly NullSecurityContext Instance = new NullSecurityContext();

        /// <summary>
        /// Private constructor
        /// </summary>
        /// <remarks>
        /// Private constructor
        /// </remarks>
        private NullSecurityContext()
        {
        }

        /// <summary>
        /// No impersonation is done and <c>null</c> is always returned.
        /// </summary>
        /// <returns><c>null</c></returns>
        /// <remarks>
        /// No impersonation is done and <c>null</c> is always returned.
        /// </remarks>
        override public IDisposable Impersonate(object state)
        {
            // Callers get null here. A using block over the result still works, because C# skips
            // Dispose on a null resource.
            return null;
        }
    }
}
