#nullable enable
using System.Runtime.CompilerServices;

namespace OBBEBEX.Sesam.Commons.ExecutionModel.CloudProviders
{
    /// <summary>
    /// Factory for creating cloud application environment providers
    /// </summary>
    public static class CloudApplicationEnvironmentFactory
    {
        /// <summary>
        /// Holds providers in registration order.
        /// </summary>
        private static readonly List<ICloudApplicationEnvironment> RegisteredProviders;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static CloudApplicationEnvironmentFactory()
        {
            // The list must exist before any provider is registered, so it is created first.
            RegisteredProviders = new List<ICloudApplicationEnvironment>();
            // Azure Batch is always registered by default. Further providers can be added through
            // RegisterProvider.
            RegisterProvider(new AzureBatchApplicationEnvironment());
        }
        
        /// <summary>
        /// Registers a new cloud provider
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterProvider(ICloudApplicationEnvironment provider)
        {
            lock (RegisteredProviders)
                RegisteredProviders.Add(provider);
        }

        /// <summary>
        /// Gets the appropriate cloud provider for the current environment
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ICloudApplicationEnvironment? GetProvider()
        {
            // A null result means no registered provider can handle the current environment.
            return GetAllProviders().FirstOrDefault();
        }

        /// <summary>
        /// Gets all registered providers that can handle the current environment
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerable<ICloudApplicationEnvironment> GetAllProviders()
        {
            // Unlike GetProvider, this returns every matching provider rather than a single one.
            lock (RegisteredProviders)
                return RegisteredProviders.Where(p => p.CanHandle()).ToList();
        }
    }
}
