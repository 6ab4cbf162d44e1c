/*
 * Returns two dictionaries: double arrays keyed by a pair of ints, and string lists keyed by an
 * int.
 */
namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;

    public interface IWindExtensionCore
    {
        Dictionary<ComparablePair<int>, double[]> GetRvfatdam();
        Dictionary<int, List<string>> GetTdfatdam();
    }
}
