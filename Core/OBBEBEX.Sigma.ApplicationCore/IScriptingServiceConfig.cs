using System;
using System.Collections.Generic;
using OBBEBEX.Sigma.Scripting;

namespace OBBEBEX.Sigma.ApplicationCore {
    /// <remarks>
    /// This interface encapsulates the data needed by the setup of the
    /// underlying scripting engine instance.
    /// This is mostly data that comes from the underlying Application,
    /// in this specific case the Sesam workspace, but since this
    /// is a core service, the specifics should be generalized.
    /// </remarks>
    public interface IScriptingServiceConfig {
        /// <summary>
        /// Engine setup data: namespaces to import, types and objects exposed globally, and types
        /// the engine must know about.
        /// </summary>
        IContext Context { get; }

        IEnumerable<string> Namespaces { get; }

        IEnumerable<Type> GlobalTypes { get; }

        IEnumerable<object> GlobalObjects { get; }

        IEnumerable<Type> KnownTypes { get; }
    }
}
