/*
 * Keeps an in-memory set of assemblies that callers register and unregister, and returns that set
 * from GetAssemblies. Only a call that actually changes the set raises the shared
 * AssembliesChanged event.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace OBBEBEX.One.TaskExecution.ExecutionModel.Core
{
    public class RegisteredAssemblyProvider : AssemblyProvider
    {
        private readonly HashSet<Assembly> assemblies;

        public RegisteredAssemblyProvider()
        {
            assemblies = new HashSet<Assembly>();
        }

        public void RegisterAssembly(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");

            // HashSet.Add returns false for an assembly that is already registered, so a duplicate
            // registration raises no event; Remove likewise returns false for an unknown assembly.
            if (assemblies.Add(assembly))
                OnAssembliesChanged(this, EventArgs.Empty);
        }

        public void UnregisterAssembly(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");

            if  (assemblies.Remove(assembly))
                OnAssembliesChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the set itself, so later registrations appear through the same reference.
        /// </summary>
        public override IEnumerable<Assembly> GetAssemblies()
        {
            return assemblies;
        }
    }
}
