using QuantityTypes;
using Xunit;

namespace Tests.Quantities;

/// <summary>
/// Creating a workspace installs its unit provider as the process-wide default. The tests that do
/// so run apart from the parallel ones and put the previous default back afterwards.
/// </summary>
[CollectionDefinition("UnitProvider.Default", DisableParallelization = true)]
public class UnitProviderCollection : ICollectionFixture<UnitProviderCollection.Restore>
{
    public sealed class Restore : IDisposable
    {
        private readonly IUnitProvider previous = UnitProvider.Default;

        public void Dispose() => UnitProvider.Default = previous;
    }
}
