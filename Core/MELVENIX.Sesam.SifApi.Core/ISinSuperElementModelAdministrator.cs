namespace MELVENIX.Sesam.SifApi.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// Per-superelement access to data group tables.
    /// </summary>
    public interface ISinSuperElementModelAdministrator
    {
        /// <summary>
        /// The super element references for which data group tables exist.
        /// </summary>
        List<int> SuperElementReferences { get; }

        /// <summary>
        /// All data group tables for all super elements, keyed by super element reference
        /// and data group table name.
        /// </summary>
        SortedDictionary<int, SortedDictionary<string, IDataGroupTable>> DataGroupTablesForAllSuperElements { get; }

        /// <summary>
        /// The data group tables of one super element, keyed by data group table name.
        /// </summary>
        SortedDictionary<string, IDataGroupTable> GetDataGroupTablesForASuperElement(int superElementReference);
    }
}
