/*
 * Abstract base for objects that impersonate, returning an IDisposable handle.
 */
using System;

namespace MELVENIX.ApplicationVersionManager.Core.Log.Util
{
    public abstract class SecurityContext
    {
        public abstract IDisposable Impersonate(object state);

        protected SecurityContext()
        {
        }
    }
}
