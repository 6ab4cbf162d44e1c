/*
 * Abstract source of assemblies: subclasses supply the set, and a single static change event is
 * shared by every provider instance and subclass.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace OBBEBEX.One.TaskExecution.ExecutionModel.Core
{
    public abstract class AssemblyProvider
    {
        public static event Action<object, EventArgs> AssembliesChanged;

        public abstract IEnumerable<Assembly> GetAssemblies();

        protected void OnAssembliesChanged(object source, EventArgs e)
        {
            if (AssembliesChanged != null)
                AssembliesChanged(source, e);
        }
    }
}
