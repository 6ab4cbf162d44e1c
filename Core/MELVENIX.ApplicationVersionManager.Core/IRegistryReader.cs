/*
 * Supplies Application entries as an enumerable sequence from one call.
 */
using System.Collections.Generic;

namespace MELVENIX.ApplicationVersionManager.Core
{
    public interface IRegistryReader
    {
        IEnumerable<Application> RetrieveApplications();
    }
}
