/*
 * Registers the types of every loaded composition extension with the shell's core services and
 * records their licence keys. For each extension, its defining assembly is handed to the object
 * factory and the serialization service. Its public concrete scriptable and enum types go to the
 * scripting service. The entitlement service then receives the assembly's licence keys. The
 * services are resolved from the container adapter, so they must be registered before
 * RegisterExtensionConceptTypes is called.
 */
using System;
using System.Linq;
using System.Reflection;
using OBBEBEX.Sigma.ApplicationCore;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Shell
{
    public static class ExtensionRegistrationExtensions
    {
        public static void RegisterExtensionConceptTypes(this CompositionExtensionService compositionExtensionService,
            IContainerAdapter containerAdapter, Type[]? excludedTypes = null)
        {
            // With no extension list, nothing is registered and the entitlement service is not
            // even resolved.
            if (compositionExtensionService.Extensions == null)
                return;

            // May resolve to null; licence registration is then skipped for every extension while
            // type registration still runs.
            var entitlementService = containerAdapter.Resolve<IEntitlementService>();

            foreach (var extension in compositionExtensionService.Extensions)
            {
                // Registration is keyed by the extension's defining assembly, so two extensions in
                // one assembly each register that assembly again.
                var assembly = extension.GetType().Assembly;
                // The object factory, serialization and scripting services are resolved again on
                // each pass, so the current container registration is used every time.
                assembly.RegisterExtensionConceptTypes(extension, containerAdapter.Resolve<IObjectFactory>(),
                    containerAdapter.Resolve<ISerializationService>(), containerAdapter.Resolve<IScriptingService>(),
                    excludedTypes);
                // Licence keys are registered only after the assembly's types, and only when an
                // entitlement service was resolved.
                entitlementService?.RegisterExtensionLicenceKeys(assembly);
            }
        }

        private static void RegisterExtensionConceptTypes(this Assembly assembly, IExtension extension,
            IObjectFactory objectFactory, ISerializationService serializationService,
            IScriptingService scriptingService, Type[]? excludedTypes = null)
        {
            // The same excludedTypes array filters both the object factory and serialization
            // registration; scripting registration ignores it.
            objectFactory.RegisterAssembly(assembly, extension, excludedTypes);
            serializationService.RegisterConceptTypes(assembly, excludedTypes);
            scriptingService.AddKnownTypes<IScriptableObject>(assembly);
            // Enum types are registered separately because they do not implement IScriptableObject
            // but still need to be known to scripts.
            scriptingService.AddKnownTypes<Enum>(assembly);
        }

        private static void AddKnownTypes<T>(this IScriptingService scriptingService, Assembly assembly)
        {
            // System.Enum itself is abstract, so only concrete enum types pass the Enum filter.
            // IsPublic is false for nested types, so only top-level public types are added;
            // GetTypes throws if any type in the assembly fails to load.
            foreach (var type in assembly.GetTypes().Where(type => typeof(T).IsAssignableFrom(type) && !type.IsAbstract && type.IsPublic))
            {
                scriptingService.AddKnownType(type);
            }
        }
    }
}
