/*
 * Exposes the assemblies of the current application domain and relays each later assembly load to
 * AssemblyLoaded subscribers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace OBBEBEX.Sigma.Scripting
{
    public class AssemblyProvider : IAssemblyProvider
    {
        public AssemblyProvider()
        {
            // Subscribes at construction, so only assemblies loaded after this point are reported;
            // earlier ones come from GetAssemblies.
            AppDomain.CurrentDomain.AssemblyLoad += OnAssemblyLoad;
        }

        public event Action<Assembly> AssemblyLoaded;

        public IEnumerable<Assembly> GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        private void OnAssemblyLoad(object sender, AssemblyLoadEventArgs eventArgs)
        {
            if (AssemblyLoaded == null)
                return;

            AssemblyLoaded(eventArgs.LoadedAssembly);
        }
    }
}
